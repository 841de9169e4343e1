/*
 * Runs a toggle-grid puzzle on a panel held by this object's first child. Content holds four
 * groups of MyButton children, and answer gives the required selection for each group. Searching
 * while unsolved queues WaitPanel, which shows the panel with a hint button and waits until the
 * panel closes or the puzzle is solved. Each OnClick toggles one button and saves the flag once
 * all buttons match. The coroutine then hides the panel, plays the success sound, sets
 * ClearSaveName and 洋館２階部屋04_ヒント.Save星, and opens the door cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CreativeSpore.SuperTilemapEditor;
using DG.Tweening;


namespace Game
{
  /// <summary>
  /// 部屋のカーペットの配置がパズルになっている
  /// </summary>
  public class 洋館２階部屋03_03_パネル : Script
  {
    public Transform Content;
    public Tilemap kabe;
    public GameObject door;
    public Vector2 doorPosition;

    /// <summary>
    /// 正解の答え
    /// </summary>
    int[][] answer = new int[][]{
      new int[] { 1, 1, 1, 1, 0, 1, 1, 1, 1 },
      new int[] { 0, 1, 0, 0, 1, 1, 0, 1, 0 },
      new int[] { 0, 0, 0, 1, 1, 1, 0, 0, 0 },
      new int[] { 1, 0, 1, 0, 0, 1, 1, 1, 1 },
    };


    void Start()
    {
      base.Start();

      door.SetActive(SaveData.Instance.IsFlag(SaveName));

      if (SaveData.Instance.IsFlag(SaveName) == true) {
        kabe.SetTileData(doorPosition, uint.MaxValue);
        kabe.UpdateMesh();
      }
    }


    public void Show(bool flag)
    {
      transform.GetChild(0).gameObject.SetActive(flag);
    }


    public void OnClick(MyButton button)
    {
      // Clicks after solving are ignored, so the solved pattern cannot change.
      if (SaveData.Instance.IsFlag(SaveName) == true) {
        return;
      }

      button.Select = (button.Select == false);

      if (CheckAnswer() == true) {
        SaveData.Instance.SetFlag(SaveName, true);
      }
    }


    bool CheckAnswer()
    {
      for (int i = 0; i < answer.Length; i++) {
        for (int j = 0; j < answer[i].Length; j++) {
          // Button j of group i must be selected exactly where answer[i][j] is 1. For example,
          // group 1 needs buttons 1, 4, 5 and 7 selected and all others off.
          if (Content.GetChild(i).GetChild(j).GetComponent<MyButton>().Select != (answer[i][j] == 1)) {
            return false;
          }
        }
      }

      return true;
    }


    public override bool IsRunSearch()
    {
      return true;
    }


    public override void RunScript()
    {
      if (SaveData.Instance.IsFlag(SaveName) == true) {
        ScriptEngine.Instance.Add("星＝７という文字が表示されている" + ScriptEngine.Tap, true);
      }
      else {
        ScriptEngine.Instance.Add("パネルがある" + ScriptEngine.Tap, true);
        ScriptEngine.Instance.Add(WaitPanel());
      }

      ScriptEngine.Instance.Run();
    }


    IEnumerator WaitPanel()
    {
      GameHintDialog.Instance.ShowHintButton(SaveHint, () => {
        GameDialog.Instance.ShowMessage("４つのパネルはこの部屋にたどりつくまでの\n"
                        + "部屋に対応しています。\n"
                        + "この部屋は４つのパネルでいうと\n"
                        + "左上のパネルに対応しています。\n"
                        + "４つの部屋のじゅうたんの配置に注目してください。", null);
      });

      Show(true);

      // Checks once per frame; either closing the panel by deactivating the first child or solving
      // the puzzle ends the wait.
      while (transform.GetChild(0).gameObject.activeInHierarchy == true && SaveData.Instance.IsFlag(SaveName) == false) {
        yield return null;
      }

      GameHintDialog.Instance.HideHintButton();

      if (SaveData.Instance.IsFlag(SaveName) == true) {
        // Leaves the solved grid on screen for 0.5 seconds before the panel closes.
        yield return new WaitForSeconds(0.5f);

        Show(false);
        SoundManager.Instance.PlaySe(SoundManager.Se.正解, 0f, 0);
        SaveData.Instance.SetFlag(洋館２階部屋03.ClearSaveName, true);
        SaveData.Instance.SetFlag(洋館２階部屋04_ヒント.Save星, true);
        door.SetActive(true);
        kabe.SetTileData(doorPosition, uint.MaxValue);
        kabe.UpdateMesh();

        ScriptEngine.Instance.Add("星＝７という文字が表示された" + ScriptEngine.Tap, true);
      }
    }
  }

}
