using UnityEngine;

namespace Nostalgia
{
    /// <summary>
    /// One tile of a tile set: its place in the texture (texels, y downward) and how it is drawn.
    /// Auto tiles draw each cell quarter from the part that the neighbours select.
    /// </summary>
    public class Tile : Object
    {
        public enum Type
        {
            Normal,
            AutoFloorVX,
            AutoFloorWolf,
        }

        public Type type;
        public TileSet tileSet;
        public Vector2 position;
        public int size = 32;
        public int animation;
        public float animationFrameRate;
        public Color color = Color.white;

        /// <summary>
        /// Texels from one animation frame to the next: the whole block of parts of the tile.
        /// </summary>
        public int GetPartsWidth()
        {
            switch (type)
            {
                case Type.AutoFloorVX:
                    return size * 3;
                case Type.AutoFloorWolf:
                    return size * 5;
                default:
                    return size;
            }
        }

        /// <summary>
        /// Top-left texel of quarter (x, y) of a part; partsIndex -1 is a whole plain tile.
        /// Wolf stacks its five parts as whole tiles, top to bottom: alone, joined up/down, joined
        /// sideways, inner corner, filled; VX takes corners (0), horizontal (1) and
        /// vertical (2) edges and the centre (4) from its lower 2x2 block and inner corners (3)
        /// from its upper right tile.
        /// </summary>
        public Vector2 IndexToPos(int partsIndex, int x, int y, Point2 tilePos)
        {
            float half = size * 0.5f;
            switch (type)
            {
                case Type.AutoFloorWolf:
                    int row = partsIndex == 1 ? 2 : (partsIndex == 2 ? 1 : partsIndex);
                    return position + new Vector2(x * half, row * size + y * half);
                case Type.AutoFloorVX:
                    int px, py;
                    switch (partsIndex)
                    {
                        case 1: px = 1 + x; py = 2 + y * 3; break;
                        case 2: px = x * 3; py = 3 + y; break;
                        case 3: px = 2 + x; py = y; break;
                        case 4: px = 1 + x; py = 3 + y; break;
                        default: px = x * 3; py = 2 + y * 3; break;
                    }
                    return position + new Vector2(px * half, py * half);
                default:
                    return position + new Vector2(tilePos.x * size + x * half, tilePos.y * size + y * half);
            }
        }
    }
}
