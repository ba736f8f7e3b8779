/*
 * Builds a tile set with a plain grass tile and a Wolf-style auto water tile, then fills a 3x3 map
 * with grass on row 0 and water on rows 1 and 2. After that it moves a cell object, removes one
 * grass cell and prints the water cell's quarter parts. Finally it runs a frame and prints each
 * chunk's mesh sizes and a few UVs. Every PutTile call has auto tiling on, so each water cell's
 * parts are worked out from its neighbours as the map is filled.
 */
using System;
using Nostalgia;
using UnityEngine;

namespace NostalgiaExample
{
    /// <summary>
    /// Builds a small map with a plain and an auto tile and prints what its chunk mesh holds.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var tileSet = new TileSet();
            tileSet.material = new Material { mainTexture = new Texture { width = 128, height = 256 } };
            var grass = new Tile { tileSet = tileSet, type = Tile.Type.Normal, position = new Vector2(0, 0), size = 32 };
            var water = new Tile { tileSet = tileSet, type = Tile.Type.AutoFloorWolf, position = new Vector2(32, 0), size = 32 };
            tileSet.tiles.Add(grass);
            tileSet.tiles.Add(water);

            var map = new GameObject("Map", typeof(Map)).GetComponent<Map>();
            map.tileSet = tileSet;

            for (int x = 0; x < 3; x++)
            {
                // With autoTiling true, each put re-runs auto tiling for the cell and its eight
                // neighbours. With changeParts false, partsID stays 0 unless auto tiling sets it.
                map.PutTile(new Point2(x, 0), grass, 0, Point2.zero, true, false, false);
                map.PutTile(new Point2(x, 1), water, 0, Point2.zero, true, false, false);
                map.PutTile(new Point2(x, 2), water, 0, Point2.zero, true, false, false);
            }

            var cellObject = CellObject.Create(map, new Point2(0, 0));
            map.GetCell(new Point2(0, 0)).cellObject = cellObject;
            Console.WriteLine(cellObject.name + " at " + cellObject.transform.localPosition);
            cellObject.position = new Point2(2, 0);
            Console.WriteLine("moved: " + cellObject.name + " at " + cellObject.transform.localPosition);

            // Auto tiling counts only neighbours that hold the same tile, so removing grass at
            // (1,0) leaves the water parts unchanged.
            map.RemoveTile(new Point2(1, 0), false);
            // Traced through UpdateAutoTile: water (0,1) has water to the right, above and
            // upper-right, nothing to the left and grass below. That gives quarter indices 2, 4, 0
            // and 1 in the order Parts uses.
            Console.WriteLine("water (0,1) parts: " + string.Join(",", Parts(map.GetCell(new Point2(0, 1)))));

            // Chunks rebuild their meshes only in Map.LateUpdate, and only when dirty, so a frame
            // runs before the cached meshes are read.
            Engine.Frame();

            foreach (Transform child in map.transform)
            {
                var chunk = child.GetComponent<Chunk>();
                // Children without a Chunk component are skipped.
                if (chunk == null)
                {
                    continue;
                }
                var mesh = chunk.cachedMesh;
                // Each triangle takes three indices, hence the division by 3.
                Console.WriteLine(child.name + ": " + chunk.cellCount + " cells, " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles");
                // Vertices 4-7: the upper left quarter of water (0,1), joined up/down.
                for (int i = 4; i < 8 && i < mesh.uv.Length; i++)
                {
                    Console.WriteLine("uv[" + i + "] = (" + mesh.uv[i].x.ToString("0.000") + ", " + mesh.uv[i].y.ToString("0.000") + ")");
                }
            }
        }

        /// <summary>
        /// Quarters come in the order upper-left, upper-right, lower-left, lower-right, because
        /// quarter y 0 is the upper half.
        /// </summary>
        private static int[] Parts(Cell cell)
        {
            return new[] { cell.GetPartsIndex(0, 0), cell.GetPartsIndex(1, 0), cell.GetPartsIndex(0, 1), cell.GetPartsIndex(1, 1) };
        }
    }
}
