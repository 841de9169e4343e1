/*
 * Offers a hint for the all-switches puzzle only while the linked switchEvent script's IsSave is
 * false, queuing two tap-to-continue messages and running them.
 */
using UnityEngine;
using DG.Tweening;


namespace Game
{
  public class 洋館１階部屋00_02_すべてのスイッチヒント : Script
  {
    public Script switchEvent;

    public override bool IsRunHint()
    {
      return switchEvent.IsSave == false;
    }

    public override  void RunHint()
    {
      ScriptEngine.Instance.Add("部屋に入りなおした状態で、"
                          + "最初に左下のスイッチを切り替えるとわかりやすいでしょう" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("また切り替える必要のあるスイッチは３つです" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Run();
    }
  }

}
