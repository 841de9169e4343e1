/*
 * Handles the needle trap and its paid hint. OnHit stops the player, fades out, moves the player
 * to startPosition and fades back in, all as queued ScriptEngine steps. It returns at once while
 * IsEnd is false, so repeated hits during a running script don't stack. The hint is unlocked
 * through a rewarded video in ShowHintChoice; it stops every needle and sets runHint so it is not
 * offered again.
 */
using UnityEngine;
using DG.Tweening;


namespace Game
{
  public class 洋館１階部屋00_03_針山にあたる : Script
  {
    public GameObject startPosition;
    public GroundNeedle[] needles;

    bool runHint;


    public void OnHit()
    {
      if (ScriptEngine.Instance.IsEnd == false) {
        return;
      }

      FieldPlayer.Instance.Move.Stop();
      
      ScriptEngine.Instance.AddFadeOut();

      // The move is queued between the two fades, so it happens while the screen is faded out.
      ScriptEngine.Instance.Add(() => {
        FieldPlayer.Instance.transform.position = startPosition.transform.position;
      });
      
      ScriptEngine.Instance.AddFadeIn();
      ScriptEngine.Instance.Run();
    }


    public override bool IsRunHint()
    {
      return runHint == false;
    }


    public override  void RunHint()
    {
      for (int i = 0; i < needles.Length; i++) {
        needles[i].Stop();
      }

      runHint = true;
    }


    public override void ShowHintChoice()
    {
      GameChoiceDialog.Instance.ShowChoice("動画をみることで針山を\n停止することができます", new string[] { "みる", "みない" }, (int id) => {
        if (id == 0) {
          // Only choice 0 plays the video: success sets IsSaveHint and runs the hint, failure
          // shows an error dialog.
          MyAdmob.Instance.ShowRewardedVideo(() => {
            IsSaveHint = true;
            RunHint();
          }, () => {
            GameDialog.Instance.ShowMessage("動画広告の読み込みに失敗しました", null);
          });
        }
      });
    }
  }

}
