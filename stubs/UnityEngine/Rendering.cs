// Plain stand-ins for the engine's meshes, materials, textures and renderers: they keep what they
// are given and compute normals and bounds; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class MaterialPropertyBlock { }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Vector3 min { get { return center - size * 0.5f; } }

        public Vector3 max { get { return center + size * 0.5f; } }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// The getters here hand back the stored array itself, so editing it changes the mesh;
        /// Unity's mesh array getters return copies that must be assigned back.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; private set; }

        /// <summary>
        /// Empty here; in Unity this only hints that the mesh buffers will be updated often, with
        /// no effect on the data.
        /// </summary>
        public void MarkDynamic() { }

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            tangents = new Vector4[0];
            colors = new Color[0];
            uv = new Vector2[0];
            uv2 = new Vector2[0];
            uv3 = new Vector2[0];
            triangles = new int[0];
            bounds = new Bounds();
        }

        /// <summary>Each vertex gets the normalised sum of the face normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            normals = sums;
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
            }
            bounds = new Bounds { center = (min + max) * 0.5f, size = max - min };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Collider2D : Behaviour { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        private static readonly Stack<string> _Samples = new Stack<string>();

        public static void BeginSample(string name) { _Samples.Push(name); }

        public static void EndSample() { _Samples.Pop(); }
    }
}
