/*
 * Blocks a door with nailed boards until the バール item is used on it. Using it queues two messages,
 * then an action that grants one 板 and ten クギ, sets the save flag and hides the object. Start
 * hides the object on later loads once the flag is set. Searching only shows a message, and the
 * hint is offered while IsSave is false.
 */
using UnityEngine;


namespace Game
{
  public class 洋館２階廊下_クギと板で打ちどめられたドア : Script
  {
    public GameObject Board;


    void Start()
    {
      base.Start();

      gameObject.SetActive(SaveData.Instance.IsFlag(SaveName) == false);
    }


    //************アイテムを使う**************

    /// <summary>
    /// 正しいアイテムを使っているかどうか
    /// </summary>
    public override bool IsRunUseItem(ItemData.Id id)
    {
      // Returns false once the flag is set, so the items cannot be collected a second time.
      return (id == ItemData.Id.バール && SaveData.Instance.IsFlag(SaveName) == false);
    }

    /// <summary>
    /// アイテムを使う
    /// </summary>
    public override  void RunUseItem(ItemData.Id id)
    {
      ScriptEngine.Instance.Add("バールでクギを抜いた" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("板とクギを手に入れた" + ScriptEngine.Tap, true);
      // The items and the flag are granted in a queued action after both messages, so they take
      // effect only when the script reaches that step.
      ScriptEngine.Instance.Add(() => {
        SaveData.Instance.AddItemNum(ItemData.Id.板, 1);
        SaveData.Instance.AddItemNum(ItemData.Id.クギ, 10);
        SaveData.Instance.SetFlag(SaveName, true);

        gameObject.SetActive(false);
      });
      ScriptEngine.Instance.Run();
    }


    //*************調べる******************
    public override bool IsRunSearch()
    {
      return true;
    }


    public override  void RunScript()
    {
      ScriptEngine.Instance.Add("板がクギで打ち付けられている" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }


    //*************ヒントを見る*****************
    public override bool IsRunHint()
    {
      return IsSave == false;
    }


    public override  void RunHint()
    {
      ScriptEngine.Instance.Add("クギをぬくアイテムを探そう" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("床のひびの奥で怪しく光る場所を探しましょう" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }
  }

}
