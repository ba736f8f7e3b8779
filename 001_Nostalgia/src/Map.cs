/*
 * Keeps a tile map as a list of chunks, each holding cells that are found by a linear scan, and
 * keeps auto tiles' quarter parts in step with their neighbours. PutTile and RemoveTile change a
 * cell, then run UpdateAutoTile on it and its eight neighbours; any change sets the dirty flag of
 * the chunk it touched. LateUpdate rebuilds each dirty chunk's mesh once and clears the flag, so
 * many edits in one frame cost one rebuild per chunk. A cell's object and collider are destroyed
 * with the cell, unless the call comes from that object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nostalgia
{
    /// <summary>
    /// A tile map: cells kept in 32x32 chunks, one unit a cell, each chunk rebuilding its mesh
    /// when dirty.
    /// </summary>
    public class Map : MonoBehaviour
    {
        public TileSet tileSet;
        public int sortingLayerID;
        public int sortingOrder;

        /// <summary>
        /// Chunks are added when their first cell arrives, and RemoveTile drops a chunk once it
        /// reports no cells.
        /// </summary>
        [SerializeField]
        private List<Chunk> _Chunks = new List<Chunk>();

        public Material material
        {
            // Null when no tile set is assigned.
            get { return tileSet != null ? tileSet.material : null; }
        }

        /// <summary>
        /// The lower-left corner of the cell in map-local units.
        /// </summary>
        public Vector3 MapPointToLocalPoint(Point2 point)
        {
            // One unit per cell, so cell (2,3) starts at (2,3,0).
            return new Vector3(point.x, point.y, 0);
        }

        private Chunk GetChunk(Point2 chunkPos)
        {
            // Linear search that skips null entries and returns null when no chunk has that
            // position.
            return _Chunks.Find(c => c != null && c.position == chunkPos);
        }

        public Cell GetCell(Point2 pos)
        {
            // Null when the position's chunk does not exist or has no cell at that position.
            Chunk chunk = GetChunk(Chunk.CellPosToChunkPos(pos));
            if (chunk == null)
            {
                return null;
            }
            for (int i = 0; i < chunk.cellCount; i++)
            {
                Cell cell = chunk.GetCell(i);
                if (cell.position == pos)
                {
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Places or replaces the cell at pos. A replaced cell keeps its cell object only when the
        /// call comes from that object. Returns whether anything changed.
        /// </summary>
        public bool PutTile(Point2 pos, Tile tile, int partsID, Point2 tilePos, bool autoTiling, bool changeParts, bool fromCellObject)
        {
            // A null tile means erase, so the call becomes RemoveTile.
            if (tile == null)
            {
                return RemoveTile(pos, fromCellObject);
            }

            Cell cell = GetCell(pos);
            Point2 chunkPos = Chunk.CellPosToChunkPos(pos);
            Chunk chunk = GetChunk(chunkPos);
            bool changed = false;
            if (cell == null)
            {
                // A chunk is made on demand the first time a cell lands in it.
                if (chunk == null)
                {
                    chunk = Chunk.Create(this, chunkPos);
                    _Chunks.Add(chunk);
                }
                cell = new Cell(this, pos, tile);
                chunk.AddCell(cell);
                changed = true;
            }
            else if (cell.tile != tile || cell.tilePos != tilePos)
            {
                // The old cell object goes when the tile changes, unless this call comes from that
                // object. A change of tilePos alone keeps the object.
                if (cell.tile != tile && cell.cellObject != null && !fromCellObject)
                {
                    cell.cellObject.Destroy();
                    cell.cellObject = null;
                }
                ComponentUtility.RegisterCompleteObjectUndo(chunk, "Put Tile");
                cell.tile = tile;
                // IndexOfTile gives -1 when the tile is not in its set's list.
                cell.tileIDObsolete = tile.tileSet.IndexOfTile(tile);
                changed = true;
            }

            // tilePos is written for new and existing cells alike.
            cell.tilePos = tilePos;
            // partsID is applied only when changeParts is set, and for an auto tile the auto
            // tiling below may overwrite it.
            if (changeParts && cell.partsID != partsID)
            {
                cell.partsID = partsID;
                changed = true;
            }

            // Placing a tile can change which quarters of the surrounding same-tile cells join up,
            // so the cell and then all eight neighbours are retiled.
            if (autoTiling)
            {
                changed |= UpdateAutoTile(cell);
                changed |= UpdateNeighbours(pos);
            }
            if (changed)
            {
                // UpdateAutoTile marks the chunks of retiled cells itself; this line marks the
                // placed cell's chunk for any other change.
                chunk.dirty = true;
            }
            return changed;
        }

        /// <summary>
        /// Takes the cell out; its cell object is destroyed unless the call comes from it.
        /// </summary>
        public bool RemoveTile(Point2 pos, bool fromCellObject)
        {
            Cell cell = GetCell(pos);
            if (cell == null)
            {
                return false;
            }

            Chunk chunk = GetChunk(Chunk.CellPosToChunkPos(pos));
            // The cell leaves its chunk first, so the GetCell calls made while updating neighbours
            // no longer find it.
            chunk.RemoveCell(cell);
            cell.Destroy();
            // The cell object is destroyed only when the call does not come from it. With no cell
            // object, a leftover collider is destroyed instead.
            if (cell.cellObject != null && !fromCellObject)
            {
                cell.cellObject.Destroy();
            }
            else if (cell.cellObject == null && cell.collider != null)
            {
                ComponentUtility.Destroy(cell.collider);
            }

            // An empty chunk is taken out of the list and destroyed, so GetChunk only finds chunks
            // that still hold cells.
            if (!chunk.hasCells)
            {
                _Chunks.Remove(chunk);
                chunk.Destroy();
            }

            // The remaining neighbours are retiled now that this cell is gone.
            UpdateNeighbours(pos);
            return true;
        }

        private static bool IsAutoTile(Tile tile)
        {
            // Every type other than Normal is auto tiled; null is not.
            return tile != null && tile.type != Tile.Type.Normal;
        }

        private bool UpdateNeighbours(Point2 pos)
        {
            bool changed = false;
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    // The centre is skipped, and positions without a cell give null.
                    Cell neighbour = (dx != 0 || dy != 0) ? GetCell(new Point2(pos.x + dx, pos.y + dy)) : null;
                    if (neighbour != null)
                    {
                        changed |= UpdateAutoTile(neighbour);
                    }
                }
            }
            return changed;
        }

        private bool IsSameTile(Point2 pos, Tile tile)
        {
            Cell cell = GetCell(pos);
            // Only the same tile object counts, so empty positions and other tiles never join.
            return cell != null && cell.tile == tile;
        }

        /// <summary>
        /// Each quarter looks at the horizontal, vertical and diagonal neighbours on its corner
        /// (quarter y 0 is the upper half): 0 none, 1 horizontal only, 2 vertical only, 3 both but
        /// not the diagonal, 4 all three hold the same tile.
        /// </summary>
        private bool UpdateAutoTile(Cell cell)
        {
            if (!IsAutoTile(cell.tile))
            {
                return false;
            }
            int partsID = 0;
            for (int y = 0; y < 2; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    // Quarter x 0 looks left and x 1 right; quarter y 0 looks up (+1) and y 1 down
                    // (-1).
                    int dx = x == 0 ? -1 : 1;
                    int dy = y == 0 ? 1 : -1;
                    bool h = IsSameTile(new Point2(cell.position.x + dx, cell.position.y), cell.tile);
                    bool v = IsSameTile(new Point2(cell.position.x, cell.position.y + dy), cell.tile);
                    bool d = IsSameTile(new Point2(cell.position.x + dx, cell.position.y + dy), cell.tile);
                    // Example with water at (0,1), water at (1,1), (0,2) and (1,2), and grass at
                    // (0,0): upper-left sees only the vertical neighbour (2) and upper-right sees
                    // all three (4). Lower-left sees none (0) and lower-right sees only the
                    // horizontal one (1).
                    int index = h && v ? (d ? 4 : 3) : (h ? 1 : (v ? 2 : 0));
                    partsID = Cell.SetPartsIndex(partsID, x, y, index);
                }
            }
            // An unchanged result returns false and leaves the chunk clean, so neighbour updates
            // do not rebuild untouched chunks.
            if (cell.partsID == partsID)
            {
                return false;
            }
            cell.partsID = partsID;
            // The cell's own chunk is marked, and it may differ from the chunk of the cell that
            // triggered the update.
            GetChunk(Chunk.CellPosToChunkPos(cell.position)).dirty = true;
            return true;
        }

        private void LateUpdate()
        {
            // Each dirty chunk is rebuilt once per frame, however many of its cells changed.
            foreach (var chunk in _Chunks)
            {
                if (chunk != null && chunk.dirty)
                {
                    chunk.UpdateMesh();
                    chunk.dirty = false;
                }
            }
        }
    }
}
