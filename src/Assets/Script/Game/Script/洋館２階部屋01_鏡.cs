/*
 * Runs a two-step cleaning puzzle on a mirror: spraying 洗剤 sets a secondary flag, and wiping with
 * 雑巾 succeeds only after that. Success sets IsSave and 洋館２階部屋04_ヒント.Save太陽, swaps in the
 * kireinaKagami sprite and shows moji; Start restores that look on load. Search text and hints
 * depend on IsSave, the detergent flag and how many 雑巾 and 洗剤 are held.
 */
using UnityEngine;


namespace Game
{
  public class 洋館２階部屋01_鏡 : Script
  {
    public Sprite kireinaKagami;
    public GameObject moji;

    /// <summary>
    /// Key for the detergent flag, built from SaveName in Start, so it stays null until Start has
    /// run.
    /// </summary>
    string SaveNameSenzai;


    void Start()
    {
      base.Start();

      SaveNameSenzai = SaveName + "_洗剤";

      if (IsSave == true) {
        GetComponent<SpriteRenderer>().sprite = kireinaKagami;
      }

      moji.SetActive(IsSave == true);
    }


    public override bool IsRunUseItem(ItemData.Id id)
    {
      return IsSave == false && (id == ItemData.Id.雑巾 || id == ItemData.Id.洗剤);
    }


    public override void RunUseItem(ItemData.Id id)
    {
      if (id == ItemData.Id.洗剤) {
        // The detergent is spent and its flag set right away, not as a queued step, so both apply
        // before Run plays the message.
        SaveData.Instance.AddItemNum(ItemData.Id.洗剤, -1);

        ScriptEngine.Instance.Add("洗剤を吹きかけた" + ScriptEngine.Tap, true);
        SaveData.Instance.SetFlag(SaveNameSenzai, true);
      }
      else if (id == ItemData.Id.雑巾) {
        // Without the detergent flag, wiping only shows a failure and changes no state.
        if (SaveData.Instance.IsFlag(SaveNameSenzai) == true) {
          ScriptEngine.Instance.Add("汚れをふいた\n洗剤を吹きかけたおかげで簡単に汚れが落ちていく"
                                    + ScriptEngine.Tap, true);
          ScriptEngine.Instance.Add(() => {
            IsSave = true;
            SaveData.Instance.SetFlag(洋館２階部屋04_ヒント.Save太陽, true);
            GetComponent<SpriteRenderer>().sprite = kireinaKagami;
            moji.SetActive(true);
          });
          ScriptEngine.Instance.Add("なんと汚れの下に文字がかかれていた" + ScriptEngine.Tap, true);
          ScriptEngine.Instance.Add("鏡には太陽＝６と書かれている" + ScriptEngine.Tap, true);
        }
        else {
          ScriptEngine.Instance.Add("汚れをふいた" + ScriptEngine.Tap, true);
          ScriptEngine.Instance.Add("しかし、汚れはとれなかった" + ScriptEngine.Tap, true);
        }
      }

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunSearch()
    {
      return true;
    }


    public override  void RunScript()
    {
      if (IsSave == true) {
        ScriptEngine.Instance.Add("鏡には太陽＝６と書かれている" + ScriptEngine.Tap, true);
      }
      else if (SaveData.Instance.IsFlag(SaveNameSenzai) == true) {
        ScriptEngine.Instance.Add("洗剤のおかげで汚れがとれやすくなっている" + ScriptEngine.Tap, true);
      }
      else {
        ScriptEngine.Instance.Add("鏡に汚れがついている\n乾いていて簡単には取れそうにない" + ScriptEngine.Tap, true);
      }

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunHint()
    {
      return IsSave == false;
    }


    public override  void RunHint()
    {
      // Hints are checked in this order: no cloth, detergent already applied, no detergent,
      // detergent held but unused. For example, holding one cloth and one 洗剤 with the flag unset
      // reaches the last branch.
      if (SaveData.Instance.GetItemNum(ItemData.Id.雑巾) == 0) {
        ScriptEngine.Instance.Add("汚れをふくものを探しましょう" + ScriptEngine.Tap, true);
      }
      else if (SaveData.Instance.IsFlag(SaveNameSenzai) == true) {
        ScriptEngine.Instance.Add("雑巾で汚れをふきましょう" + ScriptEngine.Tap, true);
      }
      else if (SaveData.Instance.GetItemNum(ItemData.Id.洗剤) == 0) {
        ScriptEngine.Instance.Add("しつこい汚れをおとす洗剤を探しましょう" + ScriptEngine.Tap, true);
        ScriptEngine.Instance.Add("洗剤はこの部屋を通じて手に入れることができます" + ScriptEngine.Tap, true);
      }
      else if (1 <= SaveData.Instance.GetItemNum(ItemData.Id.洗剤)) {
        ScriptEngine.Instance.Add("よごれをふく前に洗剤をつかいましょう" + ScriptEngine.Tap, true);
      }

      ScriptEngine.Instance.Run();
    }
  }

}
