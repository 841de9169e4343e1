/*
 * Starts a one-time boss battle against メドゥーサ. The object hides at Start once IsSave is set.
 * RunScript, which runs on trigger, sets up the enemy and boss music and shows the battle inside a
 * 0.3-second black fade's callback, then sets IsSave and deactivates itself.
 */
using UnityEngine;

namespace Game
{
    public class 異世界00_ボス聖なる杖 : Script
    {
        void Start()
        {
            gameObject.SetActive(!IsSave);
        }

        public override bool IsRunOnTrigger()
        {
            return true;
        }

        public override void RunScript()
        {
            BattleController.Instance.Appear(EnemyData.Id.メドゥーサ, null, null, null);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(SoundManager.Bgm.バトルボス, 0.3f);

            Fade.StartAlphaFade(new Color(0, 0, 0, 1), false, () =>
            {
                BattleController.Instance.Show(true);
                Fade.StartAlphaFade(new Color(0, 0, 0, 1), true, null, 0.3f);
            }, 0.3f);
            IsSave = true;
            gameObject.SetActive(false);
        }
    }
}
