/*
 * Covers floor writing with dust that can be cleaned once, using either ホウキ or 雑巾. After an
 * item-specific line, a queued action saves the flag, sets 洋館２階部屋04_ヒント.Save月 and hides hokori,
 * and then the revealed text follows. Searching is possible only after cleaning and repeats that
 * text.
 */
using UnityEngine;


namespace Game {
  public class 洋館２階部屋00_よごれ : Script {
    /// <summary>
    /// 床のほこり
    /// </summary>
    public GameObject hokori;


    void Start() {
      base.Start();
      Show(SaveData.Instance.IsFlag(SaveName) == false);
    }


    void Show(bool flag) {
      hokori.SetActive(flag);
    }


    public override bool IsRunUseItem(ItemData.Id id) {
      return (SaveData.Instance.IsFlag(SaveName) == false && (id == ItemData.Id.ホウキ || id == ItemData.Id.雑巾));
    }


    public override void RunUseItem(ItemData.Id id) {
      if (id == ItemData.Id.ホウキ) {
        ScriptEngine.Instance.Add("ホウキでほこりを掃いた" + ScriptEngine.Tap, true);
      }
      else {
        ScriptEngine.Instance.Add("雑巾で床を拭いた" + ScriptEngine.Tap, true);
      }

      ScriptEngine.Instance.Add(() => {
        SaveData.Instance.SetFlag(SaveName, true);
        SaveData.Instance.SetFlag(洋館２階部屋04_ヒント.Save月, true);

        Show(false);
      });

      ScriptEngine.Instance.Add("ホコリの下に月＝８と書かれていた" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunSearch() {
      return SaveData.Instance.IsFlag(SaveName);
    }


    public override void RunScript() {
      ScriptEngine.Instance.Add("床には月＝８と書かれている" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }
  }
}
