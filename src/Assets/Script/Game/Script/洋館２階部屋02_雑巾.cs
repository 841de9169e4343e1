/*
 * A one-time pickup under the sofa: searching while the flag is unset queues two messages and then
 * an action that sets the flag, hides the object and adds one 雑巾. Start keeps the object hidden
 * once the flag is set.
 */
using UnityEngine;


namespace Game
{
  public class 洋館２階部屋02_雑巾 : Script
  {

    void Start()
    {
      base.Start();
      gameObject.SetActive(SaveData.Instance.IsFlag(SaveName) == false);
    }


    public override bool IsRunSearch()
    {
      return SaveData.Instance.IsFlag(SaveName) == false;
    }


    public override void RunScript()
    {
      ScriptEngine.Instance.Add("ソファーの下に何かある" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("雑巾を手に入れた" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add(() => {
        SaveData.Instance.SetFlag(SaveName, true);
        gameObject.SetActive(false);

        SaveData.Instance.AddItemNum(ItemData.Id.雑巾, 1);
      });

      ScriptEngine.Instance.Run();
    }
  }

}
