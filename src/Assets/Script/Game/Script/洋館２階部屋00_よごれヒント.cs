/*
 * Offers a single cleaning hint while the linked yogore script's IsSave is false.
 */
using UnityEngine;


namespace Game
{
  public class 洋館２階部屋00_よごれヒント : Script
  {
    public Script yogore;

    public override bool IsRunHint()
    {
      return yogore.IsSave == false;
    }

    public override  void RunHint()
    {
      ScriptEngine.Instance.Add("床のほこりをアイテムを使ってきれいにしよう" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Run();
    }
  }

}
