/*
 * Collects the cells of a map that fall in one chunkWidth-square block and draws them as one mesh
 * on the chunk's own MeshRenderer. AddCell and RemoveCell record undo and set dirty; UpdateMesh
 * rebuilds the whole mesh by handing each cell to UpdateTile, which appends vertices, normals,
 * tangents, colors, UVs, animation data and indices to static lists shared by every chunk, then
 * copies those lists into the mesh and clears them. Because the lists are shared, one UpdateMesh
 * must finish before another starts. Create makes the hidden child GameObject, and Destroy frees
 * the mesh, the object and each cell's CellObject or collider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Serialization;

namespace Nostalgia
{
    [DontMove(true)]
    [AddComponentMenu("")]
    public sealed class Chunk : MonoBehaviour
    {
        [SerializeField]
        [FormerlySerializedAs("map")]
        private Map _Map;

        /// <summary>
        /// Side length in cells, so a chunk covers up to 32 × 32 = 1024 cell positions.
        /// </summary>
        public const int chunkWidth = 32;

        [SerializeField]
        private List<Cell> _Cells = new List<Cell>();

        /// <summary>
        /// Scales a cell position down by chunkWidth using Point2's division operator; GetBasePos
        /// scales the other way.
        /// </summary>
        public static Point2 CellPosToChunkPos(Point2 cellPos)
        {
            return cellPos / chunkWidth;
        }

        public static Point2 CellToChunkPos(Cell cell)
        {
            return CellPosToChunkPos(cell.position);
        }

        public Map map
        {
            get { return _Map; }
        }

        public Point2 position;

        public int cellCount
        {
            get { return _Cells.Count; }
        }

        public Cell GetCell(int index)
        {
            return _Cells[index];
        }

        public bool hasCells
        {
            get { return _Cells.Count > 0; }
        }

        /// <summary>
        /// Reads 0 and ignores writes while no MeshRenderer is attached.
        /// </summary>
        public int sortingLayerID
        {
            get { return _MeshRenderer == null ? 0 : _MeshRenderer.sortingLayerID; }
            set
            {
                if (_MeshRenderer != null)
                {
                    _MeshRenderer.sortingLayerID = value;
                }
            }
        }

        public int sortingOrder
        {
            get { return _MeshRenderer == null ? 0 : _MeshRenderer.sortingOrder; }
            set
            {
                if (_MeshRenderer != null)
                {
                    _MeshRenderer.sortingOrder = value;
                }
            }
        }

        /// <summary>
        /// Set by Initialize, AddCell and RemoveCell; UpdateMesh does not clear it. It is not
        /// serialized, so it is not kept across a reload, and Awake sets it again.
        /// </summary>
        [System.NonSerialized]
        public bool dirty;

        [SerializeField]
        private MeshFilter _MeshFilter;
        [SerializeField]
        private MeshRenderer _MeshRenderer;

        /// <summary>
        /// Built on first access; HideAndDontSave keeps it out of the scene file, and since the
        /// field is not serialized a reload creates a new mesh that Initialize hands to the
        /// MeshFilter.
        /// </summary>
        private Mesh _CachedMesh;
        public Mesh cachedMesh
        {
            get
            {
                if (_CachedMesh == null)
                {
                    _CachedMesh = new Mesh();
                    _CachedMesh.name = "Chunk";
                    _CachedMesh.hideFlags = HideFlags.HideAndDontSave;
                    _CachedMesh.MarkDynamic();
                }
                return _CachedMesh;
            }
        }

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Adds the MeshFilter and MeshRenderer only when missing, so repeated calls reuse them;
        /// the filter always gets the cached mesh.
        /// </summary>
        private void Initialize()
        {
            dirty = true;

            if (_MeshFilter == null)
            {
                _MeshFilter = gameObject.AddComponent<MeshFilter>();
            }
            _MeshFilter.sharedMesh = cachedMesh;

            if (_MeshRenderer == null)
            {
                _MeshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
        }

        /// <summary>
        /// Scratch buffers filled by UpdateTile and emptied at the end of UpdateMesh; being static
        /// they hold one chunk's data at a time. The seven vertex lists grow by four entries per
        /// quad and the index list by six.
        /// </summary>
        private static readonly List<Vector3> _Vertices = new List<Vector3>();
        private static readonly List<Vector3> _Normals = new List<Vector3>();
        private static readonly List<Vector4> _Tangents = new List<Vector4>();
        private static readonly List<Color> _Colors = new List<Color>();
        private static readonly List<Vector2> _UVs = new List<Vector2>();
        private static readonly List<Vector2> _Animations = new List<Vector2>();
        private static readonly List<Vector2> _Animations2 = new List<Vector2>();
        private static readonly List<int> _Indices = new List<int>();
        
        /// <summary>
        /// Returns the UV for corner index 0 to 3 (x = index % 2, y = index / 2) of a part whose
        /// top-left texel is pos and which is tileSize texels wide. A corner on side 1 adds
        /// tileSize, and a half-texel inset moves a corner inward only on the edges on the
        /// quarter's own side (x, y). V is flipped because texel rows count down from the top. E.g.
        /// pos (32, 0), tileSize 16, a 256 × 256 texture, index 3 with x = y = 1: (47.5, 15.5)
        /// becomes (0.185546875, 0.939453125).
        /// </summary>
        private static Vector2 GetUV(Vector2 pos, int x, int y, int index, float tileSize, float textureWidth, float textureHeight)
        {
            int partsX = index % 2;
            int partsY = index / 2;

            const float offsetForUV = 0.5f;
            if (partsX == 0)
            {
                if (x == partsX)
                {
                    pos.x += offsetForUV;
                }
            }
            else
            {
                pos.x += tileSize;
                if (x == partsX)
                {
                    pos.x -= offsetForUV;
                }
            }
            if (partsY == 0)
            {
                if (y == partsY)
                {
                    pos.y += offsetForUV;
                }
            }
            else
            {
                pos.y += tileSize;
                if (y == partsY)
                {
                    pos.y -= offsetForUV;
                }
            }
            return new Vector2(pos.x / textureWidth, 1 - pos.y / textureHeight);
        }
        /// <summary>
        /// Appends one cell's geometry to the static buffers and skips the cell when the map has no
        /// tile set, the set is empty, the cell has no tile or the tile belongs to another set. A
        /// missing texture counts as 1 × 1 so the divisions still work. Each vertex carries
        /// tile.animation (0 stored as 1) and the parts width as a fraction of texture height in
        /// uv2, and the tile's frame rate in uv3.
        /// </summary>
        private static void UpdateTile(Map map, Cell cell)
        {
            using (new ProfilerScope("UpdateTile"))
            {
                if (map == null || map.tileSet == null || map.tileSet.tileCount == 0 || cell.tile == null || cell.tile.tileSet != map.tileSet)
                {
                    return;
                }

                var tileSet = map.tileSet;
                var tile = cell.tile;

                const float offset = 0.5f;
                Vector3 p = map.MapPointToLocalPoint(cell.position);

                var texture = tileSet.material.mainTexture;
                float textureWidth = texture != null ? texture.width : 1;
                float textureHeight = texture != null ? texture.height : 1;

                int animation = tile.animation;
                if (animation == 0) animation = 1;
                var anim = new Vector2(animation, tile.GetPartsWidth() / textureHeight);

                var anim2 = new Vector2(tile.animationFrameRate, 0);

                Color tileColor = tile.color;
                int partsIndex;
                Color vertexColor;
                // One quad covering the whole cell: corners top-left, top-right, bottom-left,
                // bottom-right from p, drawn as triangles (0, 1, 2) and (2, 1, 3), all in the
                // shared color times the tile color. Since x = i % 2 and y = i / 2 match each
                // corner's own side, GetUV insets every edge by half a texel.
                if (cell.CheckCombineMesh(tile.type, out partsIndex, out vertexColor))
                {
                    vertexColor *= tileColor;

                    int vertexIndex = _Vertices.Count;
                    _Vertices.Add(p + new Vector3(0, 1, 0));
                    _Vertices.Add(p + new Vector3(1, 1, 0));
                    _Vertices.Add(p + new Vector3(0, 0, 0));
                    _Vertices.Add(p + new Vector3(1, 0, 0));

                    _Normals.Add(Vector3.back);
                    _Normals.Add(Vector3.back);
                    _Normals.Add(Vector3.back);
                    _Normals.Add(Vector3.back);

                    _Tangents.Add(new Vector4(1, 0, 0, -1));
                    _Tangents.Add(new Vector4(1, 0, 0, -1));
                    _Tangents.Add(new Vector4(1, 0, 0, -1));
                    _Tangents.Add(new Vector4(1, 0, 0, -1));

                    var pos = tile.IndexToPos(partsIndex, 0, 0, cell.tilePos);
                    for (int i = 0; i < 4; i++)
                    {
                        int x = i % 2;
                        int y = i / 2;
                        _UVs.Add(GetUV(pos, x, y, i, tile.size, textureWidth, textureHeight));
                    }

                    _Animations.Add(anim);
                    _Animations.Add(anim);
                    _Animations.Add(anim);
                    _Animations.Add(anim);

                    _Animations2.Add(anim2);
                    _Animations2.Add(anim2);
                    _Animations2.Add(anim2);
                    _Animations2.Add(anim2);

                    _Colors.Add(vertexColor);
                    _Colors.Add(vertexColor);
                    _Colors.Add(vertexColor);
                    _Colors.Add(vertexColor);

                    _Indices.Add(vertexIndex);
                    _Indices.Add(vertexIndex + 1);
                    _Indices.Add(vertexIndex + 2);
                    _Indices.Add(vertexIndex + 2);
                    _Indices.Add(vertexIndex + 1);
                    _Indices.Add(vertexIndex + 3);
                }
                else
                {
                    // Otherwise four half-unit quads, one per quarter, each with its own parts
                    // index and corner colors. Quarter row 0 is the upper half because v3 takes (1
                    // - partsY) * 0.5; e.g. partsX 1, partsY 0 puts v3 at p + (0.5, 0.5), the
                    // lower-left corner of the upper-right quarter. UVs use half the tile size,
                    // and GetUV insets only the edges on the quarter's outer side.
                    for (int partsY = 0; partsY < 2; partsY++)
                    {
                        for (int partsX = 0; partsX < 2; partsX++)
                        {
                            int index = cell.GetPartsIndex(partsX, partsY);

                            int vertexIndex = _Vertices.Count;
                            var v3 = p + new Vector3(partsX * offset, (1 - partsY) * offset, 0);
                            _Vertices.Add(v3 + new Vector3(0, offset, 0));
                            _Vertices.Add(v3 + new Vector3(offset, offset, 0));
                            _Vertices.Add(v3 + new Vector3(0, 0, 0));
                            _Vertices.Add(v3 + new Vector3(offset, 0, 0));

                            _Normals.Add(Vector3.back);
                            _Normals.Add(Vector3.back);
                            _Normals.Add(Vector3.back);
                            _Normals.Add(Vector3.back);

                            _Tangents.Add(new Vector4(1, 0, 0, -1));
                            _Tangents.Add(new Vector4(1, 0, 0, -1));
                            _Tangents.Add(new Vector4(1, 0, 0, -1));
                            _Tangents.Add(new Vector4(1, 0, 0, -1));

                            var pos = tile.IndexToPos(index, partsX, partsY, cell.tilePos);
                            for (int i = 0; i < 4; i++)
                            {
                                _UVs.Add(GetUV(pos, partsX, partsY, i, tile.size * 0.5f, textureWidth, textureHeight));
                            }

                            _Animations.Add(anim);
                            _Animations.Add(anim);
                            _Animations.Add(anim);
                            _Animations.Add(anim);

                            _Animations2.Add(anim2);
                            _Animations2.Add(anim2);
                            _Animations2.Add(anim2);
                            _Animations2.Add(anim2);

                            // Corner colors 0 to 3 follow the vertex order above, each multiplied
                            // by the tile color.
                            _Colors.Add(cell.GetVertexColor(partsX, partsY, 0) * tileColor);
                            _Colors.Add(cell.GetVertexColor(partsX, partsY, 1) * tileColor);
                            _Colors.Add(cell.GetVertexColor(partsX, partsY, 2) * tileColor);
                            _Colors.Add(cell.GetVertexColor(partsX, partsY, 3) * tileColor);

                            _Indices.Add(vertexIndex);
                            _Indices.Add(vertexIndex + 1);
                            _Indices.Add(vertexIndex + 2);
                            _Indices.Add(vertexIndex + 2);
                            _Indices.Add(vertexIndex + 1);
                            _Indices.Add(vertexIndex + 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chunk position times chunkWidth gives its first cell, e.g. chunk (2, 1) starts at cell
        /// (64, 32).
        /// </summary>
        private Point2 GetBasePos()
        {
            return new Point2(position.x * chunkWidth, position.y * chunkWidth);
        }

        [System.Obsolete("use hasCells property.")]
        public bool HasCells()
        {
            return hasCells;
        }

        /// <summary>
        /// Clears the mesh first, so with no map, tile set or material the chunk is left with an
        /// empty mesh. The filter's mesh and the renderer's material are reassigned only when they
        /// differ.
        /// </summary>
        public void UpdateMesh()
        {
            using (new ProfilerScope("UpdateMesh"))
            {
                Mesh mesh = cachedMesh;
                mesh.Clear();

                if (map == null || map.tileSet == null || map.tileSet.material == null)
                {
                    return;
                }

                if (_MeshFilter.sharedMesh != mesh)
                {
                    _MeshFilter.sharedMesh = mesh;
                }

                if (_MeshRenderer.sharedMaterial != map.material)
                {
                    _MeshRenderer.sharedMaterial = map.material;
                }

                ComponentUtility.SetSelectedWireframeHidden(_MeshRenderer, true);

                int cellCount = _Cells.Count;
                for (int i = 0; i < cellCount; i++)
                {
                    Cell cell = _Cells[i];
                    UpdateTile(map, cell);
                }

                // ToArray copies the buffers, so clearing them below leaves the mesh intact and
                // readies them for the next chunk.
                mesh.vertices = _Vertices.ToArray();
                mesh.normals = _Normals.ToArray();
                mesh.tangents = _Tangents.ToArray();
                mesh.colors = _Colors.ToArray();
                mesh.uv = _UVs.ToArray();
                mesh.uv2 = _Animations.ToArray();
                mesh.uv3 = _Animations2.ToArray();
                mesh.triangles = _Indices.ToArray();

                mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                _Vertices.Clear();
                _Normals.Clear();
                _Tangents.Clear();
                _Colors.Clear();
                _UVs.Clear();
                _Animations.Clear();
                _Animations2.Clear();
                _Indices.Clear();
            }
        }

        /// <summary>
        /// Frees only the runtime mesh and nulls the field, so a later cachedMesh read creates a
        /// new one.
        /// </summary>
        public void DestroySubComponents()
        {
            if (_CachedMesh != null)
            {
                ComponentUtility.DestroyImmediate(_CachedMesh);
                _CachedMesh = null;
            }
        }

        private bool _Destroyed = false;

        /// <summary>
        /// The flag is set after freeing the mesh, so a later Destroy call does nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (_Destroyed)
            {
                return;
            }
            DestroySubComponents();
            _Destroyed = true;
        }

        /// <summary>
        /// Parents with worldPositionStays false and an identity local transform so vertices, built
        /// in map-local space, line up with the map; the object is hidden in the hierarchy and
        /// takes the map's layer.
        /// </summary>
        public static Chunk Create(Map map, Point2 position)
        {
            var obj = new GameObject("Chunk " + position.ToString(), typeof(Chunk));
            obj.hideFlags = HideFlags.HideInHierarchy;
            obj.transform.SetParent(map.transform, false);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            obj.layer = map.gameObject.layer;

            var chunk = obj.GetComponent<Chunk>();

            chunk._Map = map;
            chunk.position = position;
            chunk.sortingLayerID = map.sortingLayerID;
            chunk.sortingOrder = map.sortingOrder;
            // Initialize adds components only when missing, so running it after Awake creates no
            // duplicates.
            chunk.Initialize();

            ComponentUtility.RegisterCreatedObjectUndo(obj, "Create Chunk");

            return chunk;
        }

        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            if (_MeshRenderer != null)
            {
                _MeshRenderer.SetPropertyBlock(block);
            }
        }

        /// <summary>
        /// Undo is recorded before the change; no duplicate check is made, so adding the same cell
        /// twice lists it twice.
        /// </summary>
        public void AddCell(Cell cell)
        {
            ComponentUtility.RegisterCompleteObjectUndo(this, "Add Cell");

            _Cells.Add(cell);
            ComponentUtility.SetDirty(this);
            dirty = true;
        }

        /// <summary>
        /// List.Remove matches through Cell.Equals, so the first entry with the same map and
        /// position goes; undo is registered even when nothing is removed.
        /// </summary>
        public void RemoveCell(Cell cell)
        {
            ComponentUtility.RegisterCompleteObjectUndo(this, "Remove Cell");
            if (_Cells.Remove(cell))
            {
                ComponentUtility.SetDirty(this);
                dirty = true;
            }
        }

        /// <summary>
        /// Only colliders of cells without a CellObject are switched here; those on a CellObject
        /// are left as they are.
        /// </summary>
        public void ChangeEnable(bool enable)
        {
            gameObject.SetActive(enable);
            int count = _Cells.Count;
            for (int i = 0; i < count; i++)
            {
                var cell = _Cells[i];
                if (cell.cellObject == null && cell.collider != null)
                {
                    cell.collider.enabled = enable;
                }
            }
        }

        /// <summary>
        /// Cells with a CellObject get a visible but read-only collider; a collider without one is
        /// made editable but hidden from the inspector.
        /// </summary>
        public void UpdateHideFlags()
        {
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            int count = _Cells.Count;
            for (int i = 0; i < count; i++)
            {
                var cell = _Cells[i];
                if (cell.cellObject != null)
                {
                    cell.cellObject.transform.hideFlags |= HideFlags.NotEditable;
                    cell.cellObject.hideFlags |= HideFlags.NotEditable;

                    if (cell.collider != null)
                    {
                        cell.collider.hideFlags &= ~HideFlags.HideInInspector;
                        cell.collider.hideFlags |= HideFlags.NotEditable;
                    }
                }
                else if (cell.collider != null)
                {
                    cell.collider.hideFlags &= ~HideFlags.NotEditable;
                    cell.collider.hideFlags |= HideFlags.HideInInspector;
                }
            }
        }

        /// <summary>
        /// Frees the mesh and the chunk's GameObject, then for each cell raises its destroy
        /// callback and removes its CellObject, or its bare collider when it has none; _Destroyed
        /// blocks a second run.
        /// </summary>
        public void Destroy()
        {
            if (!_Destroyed)
            {
                DestroySubComponents();
                ComponentUtility.Destroy(gameObject);

                int count = _Cells.Count;
                for (int i = 0; i < count; i++)
                {
                    var cell = _Cells[i];
                    cell.Destroy();
                    if (cell.cellObject != null)
                    {
                        cell.cellObject.Destroy();
                    }
                    else if (cell.collider != null)
                    {
                        ComponentUtility.Destroy(cell.collider);
                    }
                }

                _Destroyed = true;
            }
        }
    }
}
