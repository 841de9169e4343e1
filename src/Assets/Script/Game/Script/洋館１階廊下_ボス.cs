/*
 * Starts a boss battle when triggered, since IsRunOnTrigger returns true. RunScript sets up the
 * enemy, fades in the boss music, fades to black, shows the battle view and fades back in. IsSave
 * is set and the object hidden at once, so Start keeps it hidden on later loads.
 */
using UnityEngine;

namespace Game
{
    public class 洋館１階廊下_ボス : Script
    {
        void Start () 
        {
            // ボスはまだ表示.
            gameObject.SetActive(!IsSave);
        }

        //-----------------------------------
        // オブジェクトで発動と判定するか.
        //-----------------------------------
        public override bool IsRunOnTrigger()
        {
            return true;
        }

        //-----------------------------------
        // 調べる変更スクリプト.
        //-----------------------------------
        public override void RunScript()
        {
            // バトル開始.
            SingletonMonoBehaviour<BattleController>.Instance.Appear(EnemyData.Id.ヴァンパイア, null, null, null);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(SoundManager.Bgm.バトルボス, 0.3f);

            // The battle view appears only in this callback, after the 0.3 second fade to black.
            // The inner fade then reveals it.
            Fade.StartAlphaFade(new Color(0.0f, 0.0f, 0.0f), false, () => {
                SingletonMonoBehaviour<BattleController>.Instance.Show(true);
                Fade.StartAlphaFade(new Color(0.0f, 0.0f, 0.0f), true, null, 0.3f);
            }, 0.3f);

            // This runs before the fade callback fires, so the boss counts as done as soon as the
            // battle is set up.
            IsSave = true;

            gameObject.SetActive(false);
        }
    }

}
