/*
 * Opens the room's hidden passage once ClearSaveName is set. Start then clears the wall cell at
 * kakusiPosition, activates door and deactivates this object; otherwise door stays inactive.
 */
using UnityEngine;

using CreativeSpore.SuperTilemapEditor;


namespace Game
{
  public class 洋館２階部屋03 : MonoBehaviour
  {
    public Vector2 kakusiPosition;
    public Tilemap kabe;
    public GameObject door;

    /// <summary>
    /// Set by 洋館２階部屋03_03_パネル once its puzzle is solved.
    /// </summary>
    public const string ClearSaveName = "洋館２階部屋03全体クリア";


    void Start()
    {
      Show(SaveData.Instance.IsFlag(ClearSaveName));
    }


    void Show(bool flag)
    {
      if (flag == true) {
        kabe.SetTileData(kakusiPosition, uint.MaxValue);
        kabe.UpdateMesh();
      }

      door.SetActive(flag);
      gameObject.SetActive(flag == false);
    }
  }

}
