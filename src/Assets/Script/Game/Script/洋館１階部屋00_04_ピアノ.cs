/*
 * Starts a one-time boss battle on contact: it sets up the enemy, switches to boss music, fades to
 * black and shows the battle before fading back in. It then sets IsSave and hides itself, and
 * Start keeps it hidden on later loads.
 */
using UnityEngine;


namespace Game
{
  public class 洋館１階部屋00_04_ピアノ : Script
  {
    void Start()
    {
      gameObject.SetActive(IsSave == false);
    }


    public override bool IsRunOnTrigger()
    {
      return true;
    }


    public override void RunScript()
    {
      BattleController.Instance.Appear(EnemyData.Id.おおぐちピアノ, null, null, null);

      SoundManager.Instance.PlayBgmFade(SoundManager.Bgm.バトルボス);

      Fade.StartAlphaFade(new Color(0f, 0f, 0f), false, () => {
        BattleController.Instance.Show(true);
        Fade.StartAlphaFade(new Color(0f, 0f, 0f), true, null, 0.3f);
      }, 0.3f);

      IsSave = true;
      gameObject.SetActive(false);
    }
  }

}
