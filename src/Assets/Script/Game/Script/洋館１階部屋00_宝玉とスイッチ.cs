/*
 * Runs a matching puzzle that is solved when every FieldSwitch under Switchs has the same IsOn as
 * the FieldSwitch at the same index under Hougyokus. OnChange checks this after a change. On
 * success it saves the flag, plays the success sound and calls Show(true), which locks the
 * switches, activates door and clears the wall cell at doorPosition. Unsolved loads turn every
 * switch off.
 */
using UnityEngine;
using DG.Tweening;
using CreativeSpore.SuperTilemapEditor;


namespace Game {
  public class 洋館１階部屋00_宝玉とスイッチ : Script
  {
    public Transform Hougyokus;
    public Transform Switchs;
    public Tilemap kabe;
    public Vector2 doorPosition;
    public GameObject door;

    void Start()
    {
      base.Start();

      Show(SaveData.Instance.IsFlag(SaveName));
    }

    void Show(bool flag)
    {
      if (flag == true)
      {
          for (int i = 0; i < Switchs.childCount; i++)
          {
              Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOneTime = true;
              Switchs.GetChild(i).GetComponent<FieldSwitch>().IsChanged = true;
          }

          door.SetActive(true);
          kabe.SetTileData(doorPosition, uint.MaxValue);
          kabe.UpdateMesh();
      }
      else {
        for (int i = 0; i < Switchs.childCount; i++) {
          Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn = false;
        }

        door.SetActive(false);
      }
    }


    public void OnChange()
    {
      if (IsSuccess()) {
        SaveData.Instance.SetFlag(SaveName, true);
        SoundManager.Instance.PlaySe(SoundManager.Se.正解, 0f, 0);
        Show(true);
      }
    }


    bool IsSuccess()
    {
      // The loop runs over the Hougyokus count, so Switchs needs at least as many children; pairs
      // are matched only by child index.
      for (int i = 0; i < Hougyokus.childCount; i++) {
        bool hougyokuIsOn = Hougyokus.GetChild(i).GetComponent<FieldSwitch>().IsOn;
        bool switchIsOn = Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn;

        if (hougyokuIsOn != switchIsOn) {
          return false;
        }
      }

      return true;
    }


    public override bool IsRunHint()
    {
      return IsSave == false;
    }


    public override  void RunHint()
    {
      ScriptEngine.Instance.Add("宝玉とスイッチの数に注目してください" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("またスイッチを押したあとの色は宝玉に対応しています" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Run();
    }
  }
}
