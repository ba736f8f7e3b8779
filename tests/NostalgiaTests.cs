/*
 * Tests the Nostalgia tile map directly, without the game. The cases cover the packing of part
 * indices, which cells may collapse into one mesh quad, chunk meshes, auto-tiling against
 * neighbours, cell objects, cell equality and copying, the Async base class, and chunk enable and
 * destroy. NewMap builds a tile set on a 128×256 texture with three 32-pixel tiles (plain, Wolf
 * auto floor and VX auto floor) and attaches it to a new Map. FirstChunk then finds the chunk
 * object that the map creates once tiles are put. Checks that depend on a destroy run only after
 * Engine.Frame.
 */
using System.Collections;
using System.Collections.Generic;
using Nostalgia;
using UnityEngine;
using Xunit;

public class NostalgiaTests
{
    /// <summary>
    /// The three tiles sit side by side in the top row of the texture, at x = 0, 32 and 64. The
    /// caller gets them back through the out parameters so it can put them on the map.
    /// </summary>
    private static Map NewMap(out Tile plain, out Tile wolf, out Tile vx)
    {
        var tileSet = new TileSet { material = new Material { mainTexture = new Texture { width = 128, height = 256 } } };
        plain = new Tile { tileSet = tileSet, type = Tile.Type.Normal, position = new Vector2(0, 0), size = 32 };
        wolf = new Tile { tileSet = tileSet, type = Tile.Type.AutoFloorWolf, position = new Vector2(32, 0), size = 32 };
        vx = new Tile { tileSet = tileSet, type = Tile.Type.AutoFloorVX, position = new Vector2(64, 0), size = 32 };
        tileSet.tiles.AddRange(new[] { plain, wolf, vx });
        var map = new GameObject("Map", typeof(Map)).GetComponent<Map>();
        map.tileSet = tileSet;
        return map;
    }

    /// <summary>
    /// Returns the first child of the map that carries a Chunk, or null before any tile has been
    /// put.
    /// </summary>
    private static Chunk FirstChunk(Map map)
    {
        foreach (Transform child in map.transform)
        {
            var chunk = child.GetComponent<Chunk>();
            if (chunk != null)
            {
                return chunk;
            }
        }
        return null;
    }

    [Fact]
    public void PartsIndexPacksThreeBitsPerQuarter()
    {
        // Each quarter of a cell has its own 3-bit field. Quarter (1,1) is the fourth, so it
        // shifts by 9: 5 << 9 = 2560.
        int id = Cell.SetPartsIndex(0, 1, 1, 5);
        Assert.Equal(2560, id);
        // Quarter (1,0) adds 3 << 3 = 24 and leaves the other fields alone.
        id = Cell.SetPartsIndex(id, 1, 0, 3);
        Assert.Equal(5, Cell.GetPartsIndex(id, 1, 1));
        Assert.Equal(3, Cell.GetPartsIndex(id, 1, 0));
        Assert.Equal(0, Cell.GetPartsIndex(id, 0, 0));
        // Writing a quarter again replaces only its 3 bits, so quarter (1,0) still reads 3.
        id = Cell.SetPartsIndex(id, 1, 1, 2);
        Assert.Equal(2, Cell.GetPartsIndex(id, 1, 1));
        Assert.Equal(3, Cell.GetPartsIndex(id, 1, 0));
        // 15 does not fit in 3 bits, so only its low bits are kept and the quarter reads 7.
        Assert.Equal(7, Cell.GetPartsIndex(Cell.SetPartsIndex(0, 0, 1, 15), 0, 1));
    }

    [Fact]
    public void CheckCombineMeshAllowsOneQuadOnlyForUniformCells()
    {
        // The cell has no map or tile, and its parts start at 0 with white vertex colours.
        var cell = new Cell(null, Point2.zero, null);
        int parts;
        Color color;
        // A Normal cell with no parts and only white vertices can be drawn as one quad. It reports
        // parts -1 and colour white.
        Assert.True(cell.CheckCombineMesh(Tile.Type.Normal, out parts, out color));
        Assert.Equal(-1, parts);
        Assert.Equal(Color.white, color);
        // An all-zero VX floor cell still refuses to combine.
        Assert.False(cell.CheckCombineMesh(Tile.Type.AutoFloorVX, out parts, out color));

        // Once one quarter differs, the Wolf floor can no longer be one quad, but a Normal cell
        // still can, because Normal ignores parts.
        cell.SetPartsIndex(0, 0, 2);
        Assert.False(cell.CheckCombineMesh(Tile.Type.AutoFloorWolf, out parts, out color));
        Assert.True(cell.CheckCombineMesh(Tile.Type.Normal, out parts, out color));
        // partsID is cleared first so that all four quarters end up equal at 4. The Wolf floor
        // then combines and reports parts 4.
        cell.partsID = 0;
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                cell.SetPartsIndex(x, y, 4);
            }
        }
        Assert.True(cell.CheckCombineMesh(Tile.Type.AutoFloorWolf, out parts, out color));
        Assert.Equal(4, parts);

        var red = new Color(1f, 0f, 0f, 1f);
        // Setting one vertex colour leaves the others white, and that single non-white vertex
        // stops even a Normal cell from combining.
        cell.SetVertexColor(1, 1, 2, red);
        Assert.Equal(red, cell.GetVertexColor(1, 1, 2));
        Assert.Equal(Color.white, cell.GetVertexColor(0, 0, 0));
        Assert.False(cell.CheckCombineMesh(Tile.Type.Normal, out parts, out color));
    }

    [Fact]
    public void ChunkMeshHoldsOneQuadPerUniformCellAndFourOtherwise()
    {
        Tile plain, wolf, vx;
        var map = NewMap(out plain, out wolf, out vx);
        plain.color = new Color(1f, 1f, 1f, 0.5f);
        map.PutTile(new Point2(0, 0), plain, 0, Point2.zero, false, false, false);
        // The plain cell can combine into 1 quad and the VX cell needs 4. That gives 20 vertices
        // and 5 × 6 = 30 triangle indices.
        map.PutTile(new Point2(1, 0), vx, 0, Point2.zero, true, false, false);
        var chunk = FirstChunk(map);
        chunk.UpdateMesh();

        var mesh = chunk.cachedMesh;
        Assert.Equal(20, mesh.vertices.Length);
        Assert.Equal(30, mesh.triangles.Length);
        Assert.Equal(20, mesh.uv.Length);
        Assert.Equal(20, mesh.colors.Length);
        // The first quad runs from the top-left corner (0,1) to the bottom-right corner (1,0), one
        // unit per cell.
        Assert.Equal(new Vector3(0, 1, 0), mesh.vertices[0]);
        Assert.Equal(new Vector3(1, 0, 0), mesh.vertices[3]);
        // UVs are pulled in by half a texel and V is flipped. The left edge is 0.5/128, and the
        // bottom of the 32-pixel tile is 1 - 31.5/256.
        Assert.Equal(0.5f / 128f, mesh.uv[0].x, 5);
        Assert.Equal(1f - 31.5f / 256f, mesh.uv[3].y, 5);
        // The plain tile's alpha of 0.5 reaches its 4 vertices, while the VX quads stay opaque.
        Assert.Equal(0.5f, mesh.colors[0].a, 5);
        Assert.Equal(1f, mesh.colors[4].a, 5);
        // The VX quads start at x = 1 and face -z. Two cells across and one up put the bounds
        // centre at (1, 0.5).
        Assert.Equal(new Vector3(1f, 1f, 0f), mesh.vertices[4]);
        Assert.Equal(new Vector3(0f, 0f, -1f), mesh.normals[0]);
        Assert.Equal(new Vector3(1f, 0.5f, 0f), mesh.bounds.center);

        // Without a tile set, UpdateMesh leaves the mesh with no vertices.
        map.tileSet = null;
        chunk.UpdateMesh();
        Assert.Empty(chunk.cachedMesh.vertices);
        Object.DestroyImmediate(map.gameObject);
    }

    [Fact]
    public void AutoTilingSetsPartsFromNeighboursAndUpdatesThem()
    {
        Tile plain, wolf, vx;
        var map = NewMap(out plain, out wolf, out vx);
        Assert.True(map.PutTile(new Point2(0, 0), wolf, 0, Point2.zero, true, false, false));
        var first = map.GetCell(new Point2(0, 0));
        // A lone Wolf floor cell has no neighbour, so every quarter stays 0.
        Assert.Equal(0, first.partsID);

        // A neighbour to the right sets the facing quarters of both cells to 1. These are the
        // right quarters of the first cell and the left quarter of the new one, while the first
        // cell's outer quarter stays 0.
        Assert.True(map.PutTile(new Point2(1, 0), wolf, 0, Point2.zero, true, false, false));
        Assert.Equal(1, first.GetPartsIndex(1, 0));
        Assert.Equal(1, first.GetPartsIndex(1, 1));
        Assert.Equal(0, first.GetPartsIndex(0, 0));
        Assert.Equal(1, map.GetCell(new Point2(1, 0)).GetPartsIndex(0, 0));
        // IndexToPos turns part 1 of quarter (1,0) into the pixel position (48,64) in the texture.
        Assert.Equal(new Vector2(48, 64), wolf.IndexToPos(first.GetPartsIndex(1, 0), 1, 0, Point2.zero));

        map.PutTile(new Point2(0, 1), wolf, 0, Point2.zero, true, false, false);
        map.PutTile(new Point2(1, 1), wolf, 0, Point2.zero, true, false, false);
        // Filling the 2×2 block surrounds the quarter on all sides, so it becomes 4.
        Assert.Equal(4, first.GetPartsIndex(1, 0));
        // Putting the same tile where it already is returns false.
        Assert.False(map.PutTile(new Point2(1, 1), wolf, 0, Point2.zero, true, false, false));

        // A plain tile does not count as a matching neighbour, so replacing the corner with one
        // drops the quarter to 3.
        Assert.True(map.PutTile(new Point2(1, 1), plain, 0, Point2.zero, true, false, false));
        Assert.Equal(3, first.GetPartsIndex(1, 0));

        // Removing the right neighbour deletes its cell and drops the quarter to 2, at pixel
        // (48,32). Removing where there is no cell returns false.
        Assert.True(map.RemoveTile(new Point2(1, 0), false));
        Assert.Null(map.GetCell(new Point2(1, 0)));
        Assert.Equal(2, first.GetPartsIndex(1, 0));
        Assert.Equal(new Vector2(48, 32), wolf.IndexToPos(first.GetPartsIndex(1, 0), 1, 0, Point2.zero));
        Assert.False(map.RemoveTile(new Point2(5, 5), false));
        Object.DestroyImmediate(map.gameObject);
    }

    [Fact]
    public void CellObjectSitsAtTheCellCentreAndFollowsItsCell()
    {
        Tile plain, wolf, vx;
        var map = NewMap(out plain, out wolf, out vx);
        map.PutTile(new Point2(3, 4), plain, 0, Point2.zero, false, false, false);
        map.PutTile(new Point2(5, 4), plain, 0, Point2.zero, false, false, false);

        // The object is named after its position and placed at the cell centre, half a unit in
        // from the corner.
        var obj = CellObject.Create(map, new Point2(3, 4));
        map.GetCell(new Point2(3, 4)).cellObject = obj;
        Assert.Equal("Cell (3,4)", obj.name);
        Assert.Equal(new Vector3(3.5f, 4.5f, 0f), obj.transform.localPosition);
        Assert.Same(map.GetCell(new Point2(3, 4)), obj.cell);

        // Moving the object renames it and moves it. A name set by hand is kept on later moves.
        obj.position = new Point2(5, 4);
        Assert.Equal("Cell (5,4)", obj.name);
        Assert.Equal(new Vector3(5.5f, 4.5f, 0f), obj.transform.localPosition);
        obj.name = "Chest";
        obj.position = new Point2(3, 4);
        Assert.Equal("Chest", obj.name);

        // Destroying the object's GameObject removes its cell from the map as well.
        Object.DestroyImmediate(obj.gameObject);
        Assert.Null(map.GetCell(new Point2(3, 4)));

        var kept = CellObject.Create(map, new Point2(5, 4));
        map.GetCell(new Point2(5, 4)).cellObject = kept;
        // SetTile changes the cell's tile but keeps the same object on the cell.
        Assert.True(kept.SetTile(wolf, 0, Point2.zero, false, false));
        Assert.Same(wolf, map.GetCell(new Point2(5, 4)).tile);
        Assert.Same(kept, map.GetCell(new Point2(5, 4)).cellObject);
        // In contrast, CellObject.Destroy takes only the object away after the frame, and the cell
        // stays.
        kept.Destroy();
        Engine.Frame();
        Assert.True(kept == null);
        Assert.NotNull(map.GetCell(new Point2(5, 4)));
        Object.DestroyImmediate(map.gameObject);
    }

    [Fact]
    public void CellsAreEqualByMapAndPosition()
    {
        Tile plain, wolf, vx;
        var map = NewMap(out plain, out wolf, out vx);
        var other = NewMap(out plain, out wolf, out vx);
        // Equality depends only on map and position, so cells with different tiles are equal and
        // hash alike.
        var a = new Cell(map, new Point2(1, 2), plain);
        var b = new Cell(map, new Point2(1, 2), wolf);
        Assert.True(a == b);
        Assert.True(a.Equals((object)b));
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.True(a != new Cell(map, new Point2(2, 1), plain));
        Assert.True(a != new Cell(other, new Point2(1, 2), plain));
        // Comparing with null is false both through the operator and through Equals.
        Assert.False(a == null);
        Assert.False(a.Equals(null));
        Object.DestroyImmediate(map.gameObject);
        Object.DestroyImmediate(other.gameObject);
    }

    [Fact]
    public void CopyConstructorCopiesTheCellIntoAnotherMap()
    {
        Tile plain, wolf, vx;
        var map = NewMap(out plain, out wolf, out vx);
        var other = NewMap(out plain, out wolf, out vx);
        // The cell is put with quarter (1,0) preset to 3.
        map.PutTile(new Point2(2, 2), wolf, Cell.SetPartsIndex(0, 1, 0, 3), new Point2(0, 0), false, true, false);
        var cell = map.GetCell(new Point2(2, 2));
        cell.SetVertexColor(0, 0, 1, Color.black);
        var obj = CellObject.Create(map, cell.position);
        // The object gets two colliders, and the cell's collider is the second one.
        obj.gameObject.AddComponent<Collider2D>();
        cell.collider = obj.gameObject.AddComponent<Collider2D>();
        cell.cellObject = obj;

        // The copy keeps position, parts and vertex colours, but belongs to the other map.
        var copy = new Cell(other, cell);
        Assert.Same(other, copy.map);
        Assert.Equal(cell.position, copy.position);
        Assert.Equal(3, copy.GetPartsIndex(1, 0));
        Assert.Equal(Color.black, copy.GetVertexColor(0, 0, 1));
        // The colour data is held separately, so a later change to the original does not reach the
        // copy.
        cell.SetVertexColor(0, 0, 1, Color.white);
        Assert.Equal(Color.black, copy.GetVertexColor(0, 0, 1));
        Assert.True(copy.hasCellObject);
        // A new cell object is made for the copy under the other map. Its collider is the same
        // second Collider2D, matching the original's.
        Assert.NotSame(obj, copy.cellObject);
        Assert.Equal("Cell (2,2)", copy.cellObject.name);
        Assert.Same(other.transform, copy.cellObject.transform.parent);
        Assert.Same(copy.cellObject.GetComponents(typeof(Collider2D))[1], copy.collider);
        Object.DestroyImmediate(map.gameObject);
        Object.DestroyImmediate(other.gameObject);
    }

    /// <summary>
    /// A four-step Async that can be stopped. isDone is set only when all four steps ran without a
    /// stop.
    /// </summary>
    private class Counting : Async
    {
        public int steps;

        public Counting()
        {
            _Discontinuable = true;
            _Title = "count";
        }

        public override IEnumerator Process()
        {
            // The stop flag is checked before each step, so a Discontinue between steps ends the
            // loop.
            for (int i = 1; i <= 4 && !isDiscontinued; i++)
            {
                steps = i;
                _Progress = i / 4f;
                _Info = i + "/4";
                yield return null;
            }
            _IsDone = !isDiscontinued;
        }
    }

    [Fact]
    public void AsyncReportsProgressAndStopsWhenDiscontinued()
    {
        var work = new Counting();
        var process = work.Process();
        // Two MoveNext calls run steps 1 and 2, which gives progress 2/4 = 0.5.
        process.MoveNext();
        process.MoveNext();
        Assert.Equal(0.5f, work.progress);
        Assert.Equal("2/4", work.info);
        Assert.True(work.discontinuable);
        work.Discontinue();
        Assert.True(work.isDiscontinued);
        // After Discontinue, the next MoveNext runs no more steps and ends the iterator, so steps
        // stays 2 and isDone stays false.
        Assert.False(process.MoveNext());
        Assert.Equal(2, work.steps);
        Assert.False(work.isDone);
    }

    [Fact]
    public void ChunkEnableAndDestroyReachItsCells()
    {
        Tile plain, wolf, vx;
        var map = NewMap(out plain, out wolf, out vx);
        map.PutTile(new Point2(0, 0), plain, 0, Point2.zero, false, false, false);
        map.PutTile(new Point2(1, 0), plain, 0, Point2.zero, false, false, false);
        // The collider of the first cell is on its own GameObject rather than under the chunk. The
        // second cell owns a cell object, and only the first cell has a destroy callback.
        var loose = map.GetCell(new Point2(0, 0));
        loose.collider = new GameObject("collider").AddComponent<Collider2D>();
        var owned = map.GetCell(new Point2(1, 0));
        var obj = CellObject.Create(map, owned.position);
        owned.cellObject = obj;
        var destroyed = new List<Cell>();
        loose.destroyCallback += c => destroyed.Add(c);

        var chunk = FirstChunk(map);
        // Disabling the chunk also switches off that outside collider, and enabling it switches
        // the collider back on.
        chunk.ChangeEnable(false);
        Assert.False(chunk.gameObject.activeSelf);
        Assert.False(loose.collider.enabled);
        chunk.ChangeEnable(true);
        Assert.True(loose.collider.enabled);

        var collider = loose.collider;
        // Destroying the chunk calls the first cell's callback exactly once and destroys the cell
        // object and the outside collider.
        chunk.Destroy();
        Engine.Frame();
        Assert.True(chunk == null);
        Assert.Equal(new[] { loose }, destroyed.ToArray());
        Assert.True(obj == null);
        Assert.True(collider == null);
        Object.DestroyImmediate(map.gameObject);
    }
}
