/*
 * Hides a button that opens a secret door. Searching while the flag is unset shows a message, then
 * a queued action saves the flag and calls Show(true). Show(true) clears the wall cell at
 * kakusiPosition, activates door and deactivates this object. Start applies the same state from
 * the saved flag and leaves door inactive otherwise.
 */
using UnityEngine;


using CreativeSpore.SuperTilemapEditor;


namespace Game
{
  public class 洋館２階部屋03_隠し扉 : Script
  {
    public Vector2 kakusiPosition;
    public Tilemap kabe;
    public GameObject door;


    void Start()
    {
      base.Start();

      Show(SaveData.Instance.IsFlag(SaveName));
    }


    void Show(bool flag)
    {
      if (flag == true) {
        kabe.SetTileData(kakusiPosition, uint.MaxValue);
        kabe.UpdateMesh();
      }

      door.SetActive(flag);
      gameObject.SetActive(flag == false);
    }


    public override bool IsRunSearch()
    {
      return SaveData.Instance.IsFlag(SaveName) == false;
    }


    public override void RunScript()
    {
      ScriptEngine.Instance.Add("ボタンがあったので押してみた" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Add(() => {
        SaveData.Instance.SetFlag(SaveName, true);
        Show(true);
      });

      ScriptEngine.Instance.Run();
    }
  }

}
