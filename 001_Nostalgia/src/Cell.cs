/*
 * Holds the tile data for one map cell: the tile, its tilePos, a packed partsID that gives each of
 * the four quarters a 3-bit parts index, and up to sixteen corner colors, four per quarter.
 * Chunk's mesh builder reads these through CheckCombineMesh, GetPartsIndex and GetVertexColor to
 * choose between one quad and four quarter quads. The second constructor clones a cell into
 * another map, including a new CellObject and the matching collider on it. Equality and hashing
 * use only map and position, so separate instances at the same spot compare equal.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Nostalgia
{
    [Serializable]
    public sealed class Cell : IEquatable<Cell>
    {
        public delegate void DestroyCallbackFunction(Cell cell);
        /// <summary>
        /// Raised by Destroy with this cell as the argument.
        /// </summary>
        public event DestroyCallbackFunction destroyCallback;

        public Map map;
        public Point2 position;

        /// <summary>
        /// Serialized data stored under the former name tileID loads here; the first constructor
        /// fills it with the tile's index in its tile set, or 0 when tile is null.
        /// </summary>
        [FormerlySerializedAs("tileID")]
        public int tileIDObsolete;
        public Tile tile;
        public Point2 tilePos = Point2.zero;
        public int partsID;

        public Collider2D collider;

        [SerializeField]
        private Color[] _VertexColors;

        [SerializeField]
        private CellObject _CellObject;
        [SerializeField]
        private bool _HasCellObject;

        public Cell(Map map, Point2 position, Tile tile)
        {
            this.map = map;
            this.position = position;
            this.tile = tile;
            tileIDObsolete = tile != null ? tile.tileSet.IndexOfTile(tile) : 0;
        }

        /// <summary>
        /// The vertex color array is cloned so the two cells never share it, and a collider is
        /// carried over only when the source has a CellObject to clone.
        /// </summary>
        public Cell(Map map, Cell cell)
        {
            this.map = map;
            position = cell.position;
            tile = cell.tile;
            tileIDObsolete = cell.tileIDObsolete;
            tilePos = cell.tilePos;
            partsID = cell.partsID;

            if (cell._VertexColors != null)
            {
                _VertexColors = new Color[cell._VertexColors.Length];
                cell._VertexColors.CopyTo(_VertexColors, 0);
            }

            if (cell._CellObject != null)
            {
                _CellObject = CellObject.Instantiate(map, cell._CellObject);

                if (cell.collider != null)
                {
                    var type = cell.collider.GetType();
                    // Finds the collider's place among same-type components on the source object
                    // and takes the component at that place on the clone, which relies on the
                    // clone listing them in the same order.
                    int index = Array.IndexOf(cell._CellObject.GetComponents(type), cell.collider);
                    collider = _CellObject.GetComponents(type)[index] as Collider2D;
                }
            }

            _HasCellObject = cell._HasCellObject;
        }

        public bool hasCellObject
        {
            get { return _HasCellObject; }
        }

        public CellObject cellObject
        {
            get
            {
                return _CellObject;
            }
            set
            {
                _CellObject = value;
                _HasCellObject = _CellObject != null;
            }
        }

        /// <summary>
        /// Quarter (x, y), each 0 or 1, selects slot x + y * 2, and each slot holds 3 bits, so
        /// partsID uses bits 0 to 11 and an index fits when it is 0 to 7; e.g. x=1, y=1, index 5
        /// gives slot 3, shift 9, and adds 5 &lt;&lt; 9 = 2560.
        /// </summary>
        public static int SetPartsIndex(int partsID, int x, int y, int index)
        {
            int bit = x + y * 2;
            // The quarter's 3 bits are cleared first, so a new index replaces the one held there.
            partsID = (partsID & ~(0x7 << (bit * 3))) | (index << (bit * 3));
            return partsID;
        }

        /// <summary>
        /// Reverses SetPartsIndex: with partsID 2560, quarter (1, 1) reads (2560 &gt;&gt; 9) &amp;
        /// 7 = 5.
        /// </summary>
        public static int GetPartsIndex(int partsID, int x, int y)
        {
            int bit = x + y * 2;
            return (partsID >> (bit * 3)) & 0x7;
        }

        public void SetPartsIndex(int x, int y, int index)
        {
            partsID = SetPartsIndex(partsID, x, y, index);
        }

        public int GetPartsIndex(int x, int y)
        {
            return GetPartsIndex(partsID, x, y);
        }

        /// <summary>
        /// Corner index 0 to 3 plus four per quarter slot gives a position from 0 to 15, e.g. x=1,
        /// y=0, index 2 lands at 6; the first write allocates all sixteen colors as white.
        /// </summary>
        public void SetVertexColor(int x, int y, int index, Color color)
        {
            int i = index + (x + y * 2) * 4;
            if (_VertexColors == null || _VertexColors.Length == 0)
            {
                _VertexColors = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white };
            }
            _VertexColors[i] = color;
        }

        public Color GetVertexColor(int x, int y, int index)
        {
            int i = index + (x + y * 2) * 4;
            if (_VertexColors == null || _VertexColors.Length == 0)
            {
                return Color.white;
            }
            return _VertexColors[i];
        }

        /// <summary>
        /// Returns true when the cell can be drawn as one quad: never for AutoFloorVX; otherwise
        /// all sixteen corner colors must match, and for AutoFloorWolf all four parts indexes as
        /// well. partsIndex comes back as the shared index for AutoFloorWolf and stays -1 for other
        /// types; vertexColor comes back as the shared color.
        /// </summary>
        public bool CheckCombineMesh(Tile.Type tileType, out int partsIndex, out Color vertexColor)
        {
            partsIndex = -1;

            bool first = false;
            vertexColor = Color.white;

            if (tileType == Tile.Type.AutoFloorVX)
            {
                return false;
            }

            for (int y = 0; y < 2; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    if (tileType == Tile.Type.AutoFloorWolf)
                    {
                        int index = GetPartsIndex(x, y);
                        if (partsIndex == -1)
                        {
                            partsIndex = index;
                        }
                        else if (partsIndex != index)
                        {
                            return false;
                        }
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        Color color = GetVertexColor(x, y, i);
                        if (!first)
                        {
                            vertexColor = color;
                            first = true;
                        }
                        else if (vertexColor != color)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only notifies destroyCallback subscribers; Chunk.Destroy disposes of the CellObject or
        /// collider itself.
        /// </summary>
        public void Destroy()
        {
            if (destroyCallback != null)
            {
                destroyCallback(this);
            }
        }

        /// <summary>
        /// Casting to object for the null checks avoids calling this operator again; two nulls are
        /// already caught by ReferenceEquals.
        /// </summary>
        public static bool operator ==(Cell a, Cell b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.map == b.map && a.position == b.position;
        }

        public static bool operator !=(Cell a, Cell b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is Cell))
            {
                return false;
            }
            return Equals((Cell)obj);
        }

        public bool Equals(Cell other)
        {
            if ((object)other == null)
            {
                return false;
            }
            return map == other.map && position == other.position;
        }

        /// <summary>
        /// Combines the same two fields Equals compares, so equal cells hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return map.GetHashCode() ^ position.GetHashCode();
        }
    }
}
