using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
    /// <summary>
    /// The tiles that share one texture (through the material).
    /// </summary>
    public class TileSet : Object
    {
        public Material material;
        public List<Tile> tiles = new List<Tile>();

        public int tileCount
        {
            get { return tiles.Count; }
        }

        public int IndexOfTile(Tile tile)
        {
            return tiles.IndexOf(tile);
        }
    }
}
