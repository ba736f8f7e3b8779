// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local/world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentRaw; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return parentRaw == null ? this : parentRaw.root; } }

        public int childCount { get { return children.Count; } }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parentRaw == null ? local : parentRaw.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 position
        {
            get { return parentRaw == null ? localPosition : parentRaw.TransformPoint(localPosition); }
            set { localPosition = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRaw == null ? localRotation : parentRaw.rotation * localRotation; }
            set { localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentRaw == null ? localScale : Vector3.Scale(parentRaw.lossyScale, localScale); }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>Keeps the world placement when worldPositionStays, else the local one.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRaw)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            SetParentRaw(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool after = gameObject.activeInHierarchy;
            if (before != after)
            {
                Engine.OnActiveChanged(gameObject, after);
            }
        }

        internal void SetParentRaw(Transform newParent)
        {
            var go = gameObject;
            var scene = root.gameObject.sceneData;
            if (parentRaw != null)
            {
                parentRaw.children.Remove(this);
            }
            else
            {
                scene?.roots.Remove(go);
            }
            parentRaw = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                go.sceneData = null;
            }
            else
            {
                go.sceneData = scene;
                scene?.roots.Add(go);
            }
        }

        /// <summary>Unparents every child at once; they become roots of this object's scene.</summary>
        public void DetachChildren()
        {
            foreach (var child in children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            hideFlags = other.hideFlags;
            if (this is RectTransform rect && other is RectTransform otherRect)
            {
                rect.sizeDelta = otherRect.sizeDelta;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
