using UnityEngine;

namespace Nostalgia
{
    /// <summary>
    /// Editor bookkeeping for the map's objects. At run time there is no undo or dirty state, so
    /// those calls do nothing and Destroy/DestroyImmediate destroy.
    /// </summary>
    public static class ComponentUtility
    {
        public static void RecordObject(Object obj, string name)
        {
        }

        public static void RegisterCreatedObjectUndo(Object obj, string name)
        {
        }

        public static void RegisterCompleteObjectUndo(Object obj, string name)
        {
        }

        public static void SetDirty(Object obj)
        {
        }

        public static void SetSelectedWireframeHidden(Renderer renderer, bool hidden)
        {
        }

        public static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Object.DestroyImmediate(obj);
        }
    }
}
