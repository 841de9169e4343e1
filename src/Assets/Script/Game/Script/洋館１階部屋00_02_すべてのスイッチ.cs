/*
 * Runs a lever puzzle on the FieldSwitch children of Switchs. Unless the save flag is set, they
 * start in the startSwitch pattern. Flipping one makes OnChange toggle the others that its row in
 * changeSwitch marks. Once every switch is on, the flag is saved, the success sound plays and
 * Show(true) locks all switches on, activates door and clears the wall cell at doorPosition. Child
 * order under Switchs must match the array indices, and more than six children would index past
 * the arrays.
 */
using UnityEngine;



using CreativeSpore.SuperTilemapEditor;
using DG.Tweening;


namespace Game{
  public class 洋館１階部屋00_02_すべてのスイッチ : Script
  {
    public Transform Switchs;
    public Tilemap kabe;
    public Vector2 doorPosition;
    public GameObject door;

    /// <summary>
    /// 最初時のスイッチの状態 １の所がスタンドを向いている
    /// </summary>
    int[] startSwitch = new int[] { 0, 1, 0, 1, 0, 1 };

    /// <summary>
    /// あるスイッチを切り替えた時にほかのスイッチが切り替わる仕組み
    /// </summary>
    int[][] changeSwitch = new int[][]{
      new int[]{ 0, 1, 0, 0, 1, 0 },
      new int[]{ 1, 0, 1, 0, 0, 0 },
      new int[]{ 0, 1, 0, 1, 0, 0 },
      new int[]{ 0, 1, 0, 0, 0, 1 },
      new int[]{ 0, 1, 1, 0, 0, 0 },
      new int[]{ 0, 0, 0, 1, 1, 0 },
    };

    void Start()
    {
      base.Start();

      // Rebuilds the solved or unsolved layout from the saved flag each time the room loads.
      Show(SaveData.Instance.IsFlag(SaveName));
    }


    public override bool IsRunSearch()
    {
      return true;
    }


    public override void RunScript()
    {
      ScriptEngine.Instance.Add("すべてのレバーをおろせ\n最初の状態に戻したい時は入り直せ" + ScriptEngine.Tap, true);
      ScriptEngine.Instance.Run();
    }


    void Show(bool flag)
    {
      if (flag == true) {
        for (int i = 0; i < Switchs.childCount; i++) {
          Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn = true;
          Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOneTime = true;
          Switchs.GetChild(i).GetComponent<FieldSwitch>().IsChanged = true;
        }

        door.SetActive(true);
        // uint.MaxValue marks the cell empty in SuperTilemapEditor, and UpdateMesh rebuilds the
        // tilemap so the opening appears.
        kabe.SetTileData(doorPosition, uint.MaxValue);
        kabe.UpdateMesh();
      }
      else {
        for (int i = 0; i < Switchs.childCount; i++) {
          // Unsolved loads always reset to startSwitch, so leaving and re-entering the room
          // restores the starting pattern.
          Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn = (startSwitch[i] == 1);
        }

        door.SetActive(false);
      }
    }


    /// <summary>
    /// レバーがいじられた時に呼ばれる
    /// </summary>
    public void OnChange(FieldSwitch fs)
    {
      // The flipped switch's sibling index picks the changeSwitch row. For example, flipping child
      // 0 uses row {0,1,0,0,1,0}, so children 1 and 4 invert; the index check skips the flipped
      // switch itself.
      int index = fs.transform.GetSiblingIndex();

      for (int i = 0; i < Switchs.childCount; i++) {
        if (changeSwitch[index][i] == 1 && index != i) {
          Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn = Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn == false;
        }
      }

      if (IsSuccess()) {
        SaveData.Instance.SetFlag(SaveName, true);
        SoundManager.Instance.PlaySe(SoundManager.Se.正解, 0f, 0);
        Show(true);
      }
    }

    /// <summary>
    /// クリアしているかどうか判定
    /// </summary>
    bool IsSuccess()
    {
      for (int i = 0; i < Switchs.childCount; i++) {
        if (Switchs.GetChild(i).GetComponent<FieldSwitch>().IsOn == false) {
          return false;
        }
      }

      return true;
    }
  }
}
