/*
 * Manages a floor hole that a joined board can bridge. The SaveName flag tracks whether the bridge
 * is in place and decides which of Hole and Board is active. SaveName + "橋" records that a bridge
 * was ever placed and only switches off the hint. Using つないだ板 places the bridge and removes one
 * from the inventory, while 板 only gets a refusal. Searching a placed bridge offers to take it
 * back, which returns the item and reopens the hole.
 */
using UnityEngine;


namespace Game
{
  public class 洋館２階廊下_大穴 : Script
  {
    public GameObject Board;
    public GameObject Hole;


    void Start()
    {
      gameObject.AddComponent<SearchPopup>();

      Hole.SetActive(SaveData.Instance.IsFlag(SaveName) == false);
      Board.SetActive(SaveData.Instance.IsFlag(SaveName) == true);
    }


    public override bool IsRunUseItem(ItemData.Id id)
    {
      return (id == ItemData.Id.板 || id == ItemData.Id.つないだ板);
    }


    public override void RunUseItem(ItemData.Id id)
    {
      if (id == ItemData.Id.つないだ板) {
        // The state change is queued before the message, so the board is already shown when the
        // text appears.
        ScriptEngine.Instance.Add(() => {
          SaveData.Instance.SetFlag(SaveName, true);
          SaveData.Instance.SetFlag(SaveName + "橋", true);

          SaveData.Instance.AddItemNum(ItemData.Id.つないだ板, -1);

          Board.SetActive(true);
          Hole.SetActive(false);
        });
        ScriptEngine.Instance.Add("橋を渡した" + ScriptEngine.Tap, true);
      }
      else if (id == ItemData.Id.板) {
        ScriptEngine.Instance.Add("穴が大きすぎて板をわたすことができない" + ScriptEngine.Tap, true);
      }

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunSearch()
    {
      return true;
    }


    public override void RunScript()
    {
      if (SaveData.Instance.IsFlag(SaveName) == true) {
        ScriptEngine.Instance.Add("板を回収しますか？", true);

        ScriptEngine.Instance.AddShowChoice((str, id) => {
          // Only id 0, the first choice, takes the board back; any other answer leaves the bridge
          // in place.
          if (id == 0) {
            SaveData.Instance.SetFlag(SaveName, false);

            SaveData.Instance.AddItemNum(ItemData.Id.つないだ板, 1);

            Board.SetActive(false);
            Hole.SetActive(true);
          }
        }, "はい", "いいえ");

      }
      else {
        ScriptEngine.Instance.Add("床が抜け落ちたみたいだ" + ScriptEngine.Tap, true);
      }

      ScriptEngine.Instance.Run();
    }


    public override bool IsRunHint()
    {
      return SaveData.Instance.IsFlag(SaveName + "橋") == false;
    }


    public override void RunHint()
    {
      ScriptEngine.Instance.Add("２枚の板をつなぎ合わせて橋にしましょう" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Add("材料と道具は近くの部屋から手に入ります" + ScriptEngine.Tap, true);

      ScriptEngine.Instance.Run();
    }
  }

}
