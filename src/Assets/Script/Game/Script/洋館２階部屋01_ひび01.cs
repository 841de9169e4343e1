/*
 * Turns a cracked wall into a passage. Searching while the flag is unset queues messages that name
 * the first party character, then saves the flag and calls Show(true). Show(true) activates the
 * first child, hides this sprite and clears wall cell (27, 14). Start reapplies the same state
 * from the flag.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;


namespace Game
{
  public class 洋館２階部屋01_ひび01 : Script
  {
    public Tilemap kabe;


    void Start()
    {
      base.Start();

      Show(SaveData.Instance.IsFlag(SaveName));
    }


    void Show(bool flag)
    {
      transform.GetChild(0).gameObject.SetActive(flag);
      GetComponent<SpriteRenderer>().enabled = (flag == false);

      if (flag == true) {
        kabe.SetTileData(27, 14, uint.MaxValue);
        kabe.UpdateMesh();
      }
    }


    public override bool IsRunSearch()
    {
      return SaveData.Instance.IsFlag(SaveName) == false;
    }


    public override void RunScript()
    {
      ScriptEngine.Instance.Add("壁がひび割れている\nひびからかすかに風が吹き込んで来ている" + ScriptEngine.Tap
                          , true);

      // Character[0] must exist, since its name is read for the message.
      ScriptEngine.Instance.Add(SaveData.Instance.Character[0].Name + "は壁を蹴りとばした" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add(() => {
        SaveData.Instance.SetFlag(SaveName, true);
        Show(true);
      });
      ScriptEngine.Instance.Add("壁が崩れて通れるようになった" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }
  }

}
