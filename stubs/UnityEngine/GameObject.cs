// Stand-in for UnityEngine.GameObject: a named node holding components, active or not, in a scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _ActiveSelf = true;
        private Transform _Transform;
        internal SceneData sceneData;
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        /// <summary>Components are added at once, and their Awake runs at once unless a scene is loading.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _Transform = rect ? new RectTransform() : new Transform();
            _Transform.Attach(this);
            this.components.Add(_Transform);
            sceneData = Engine.SceneForNewObject();
            sceneData?.roots.Add(this);
            Engine.BeginLoading();
            try
            {
                foreach (var type in components)
                {
                    if (type != typeof(RectTransform) && type != typeof(Transform))
                    {
                        AddComponentRaw(type);
                    }
                }
            }
            finally
            {
                Engine.EndLoading();
            }
        }

        public Transform transform { get { return _Transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and rejects others with an
        /// error.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here; Unity rejects a tag that is not defined in the
        /// project's tag list with an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Scene scene { get { return new Scene(transform.root.gameObject.sceneData); } }

        public bool activeSelf { get { return _ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !_ActiveSelf)
                {
                    return false;
                }
                var parent = transform.parent;
                return parent == null ? true : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value || destroyed)
            {
                return;
            }
            bool before = activeInHierarchy;
            _ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after)
            {
                Engine.OnActiveChanged(this, after);
            }
        }

        internal void SetActiveSilently(bool value)
        {
            _ActiveSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            return components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Engine.BeginLoading();
            try
            {
                return AddComponentRaw(type);
            }
            finally
            {
                Engine.EndLoading();
            }
        }

        /// <summary>Adds the component and, first, what its RequireComponent attributes ask for.</summary>
        internal Component AddComponentRaw(Type type)
        {
            // Only the first type of each RequireComponent is added here; Unity's attribute can
            // name up to three types and adds each one that is missing.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponentRaw(req.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object that has it.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && Engine.InvokeMessage(mb, methodName, value, true))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.DestroyNow();
            }
            if (activeInHierarchy)
            {
                Engine.OnActiveChanged(this, false);
            }
            foreach (var c in components.ToArray())
            {
                c.DestroyNow();
            }
            destroyed = true;
            transform.parentRaw?.children.Remove(transform);
            sceneData?.roots.Remove(this);
        }
    }
}
