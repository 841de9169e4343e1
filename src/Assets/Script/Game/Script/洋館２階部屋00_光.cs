/*
 * Holds an out-of-reach object in a hole that the 磁石 item retrieves once. Using the item queues
 * three messages and then an action that adds one バール, sets IsSave and hides this object, which
 * Start keeps hidden afterwards. Searching shows the out-of-reach message only while the SaveName
 * flag is unset, and the hint is offered until IsSave is set.
 */
using UnityEngine;


namespace Game
{
  public class 洋館２階部屋00_光 : Script
  {

    void Start()
    {
      base.Start();

      gameObject.SetActive(IsSave == false);
    }


    public override bool IsRunUseItem(ItemData.Id id)
    {
      return (IsSave == false && id == ItemData.Id.磁石);
    }


    public override void RunUseItem(ItemData.Id id)
    {
      ScriptEngine.Instance.Add("穴に磁石を持ちながら腕を突っ込んだ" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("カチリと磁石に何かが引っ付いた" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("バールを手に入れた" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add(() => {
        SaveData.Instance.AddItemNum(ItemData.Id.バール, 1);
        IsSave = true;
        gameObject.SetActive(false);
      });

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunSearch()
    {
      return SaveData.Instance.IsFlag(SaveName) == false;
    }


    public override  void RunScript()
    {
      ScriptEngine.Instance.Add("穴の中になにかある\n腕を突っ込んでみたがギリギリ届かなかった" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunHint()
    {
      return IsSave == false;
    }


    public override  void RunHint()
    {
      ScriptEngine.Instance.Add("あるものを吸着するアイテムを見つけて使おう" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("そのアイテムはこの部屋にはないぞ" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }
  }

}
