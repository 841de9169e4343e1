// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a tilemap that keeps its tiles in memory.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
        // uint.MaxValue is an empty cell.
        readonly Dictionary<(int, int), uint> tiles = new Dictionary<(int, int), uint>();

        // Whether the map is drawn (nothing is drawn here; the flag is kept).
        public bool IsVisible { get; set; } = true;

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            if (tileData == uint.MaxValue) tiles.Remove((gridX, gridY));
            else tiles[(gridX, gridY)] = tileData;
        }

        // gridPosition is the cell (x, y) in grid units.
        public void SetTileData(Vector2 gridPosition, uint tileData)
            => SetTileData(Mathf.FloorToInt(gridPosition.x), Mathf.FloorToInt(gridPosition.y), tileData);

        public uint GetTileData(int gridX, int gridY)
            => tiles.TryGetValue((gridX, gridY), out var d) ? d : uint.MaxValue;

        // Rebuilds the mesh from the tiles: there is no mesh here, the tiles are already current.
        public void UpdateMesh() { }
    }

    // One cell's tile: tileId in the low 16 bits (65535: no tile), brushId in the next 12.
    public struct TileData
    {
        public int tileId;
        public int brushId;

        public uint BuildData() => (uint)(tileId & 0xFFFF) | ((uint)(brushId & 0xFFF) << 16);
    }
}
