// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: coroutines, Invoke and the
// messages the player loop sends.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _GameObject;

        internal void Attach(GameObject go) { _GameObject = go; }

        public GameObject gameObject { get { return _GameObject; } }

        public Transform transform { get { return _GameObject.transform; } }

        public override string name
        {
            get { return _GameObject.name; }
            set { _GameObject.name = value; }
        }

        public string tag { get { return _GameObject.tag; } }

        public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }

        public Component[] GetComponents(Type type) { return _GameObject.GetComponents(type); }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            Engine.OnComponentDestroyed(this);
            destroyed = true;
            _GameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool _Enabled = true;

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                {
                    return;
                }
                _Enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return _Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine to its first yield now; fails while the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        /// <summary>Calls the named method after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            // Unity's Invoke calls only a parameterless method and logs an error when it cannot
            // call it; here a method with one parameter is also called, getting that parameter
            // type's default value, and a missing method is skipped without a message.
            Engine.Invoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }
    }
}
