/*
 * Writes a list of cells into a Tilemap, each as a tile and brush id at x,y. The mesh is rebuilt
 * once after all cells are set.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// 指定のPanelに指定のセルに指定のタイルを描画
    /// </summary>
    public class MapChange : MonoBehaviour
    {
        public Tilemap map;

        [System.Serializable]
        public class Cell
        {
            public int x;
            public int y;
            public int tileId;
            public int brushId;
        }

        public Cell[] cells;


        public void Invoke()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                var tileData = new TileData();
                // A negative tileId is written as 65535 and a negative brushId as 0.
                tileData.tileId = (0 <= cells[i].tileId) ? cells[i].tileId : 65535;
                tileData.brushId = (0 <= cells[i].brushId ? cells[i].brushId : 0);
                map.SetTileData(cells[i].x, cells[i].y, tileData.BuildData());
            }
            // Called once after the loop, so the mesh is rebuilt a single time. It still runs when
            // cells is empty.
            map.UpdateMesh();
        }
    }
}
