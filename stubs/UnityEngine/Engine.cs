// The stand-in's player: frames on simulated time, the order of Awake/OnEnable/Start/Update/
// FixedUpdate, coroutines, Invoke, end-of-frame destruction and UI rebuilds. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private const float FrameTime = 1f / 60f;

        private static readonly List<MonoBehaviour> _Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _PendingAwake = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> _Enabled = new HashSet<MonoBehaviour>();
        private static readonly List<Coroutine> _Coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> _Invokes = new List<InvokeCall>();
        private static readonly List<Object> _DestroyQueue = new List<Object>();
        private static readonly List<Action> _Posted = new List<Action>();
        private static readonly List<UI.Graphic> _DirtyGraphics = new List<UI.Graphic>();
        private static readonly Dictionary<string, MethodInfo> _Methods = new Dictionary<string, MethodInfo>();
        private static int _LoadingDepth;
        private static float _FixedAccumulator;
        private static bool _InFixedStep;

        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> sceneOperations = new List<AsyncOperation>();
        internal static SceneData buildingScene;
        internal static readonly List<Camera> allCameras = new List<Camera>();

        private class InvokeCall
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        internal static int frameCount { get; private set; }
        internal static float time { get; private set; }
        internal static float unscaledTime { get; private set; }
        internal static float timeScale { get; set; } = 1f;
        internal static float deltaTime { get { return _InFixedStep ? 0.02f : FrameTime * timeScale; } }

        /// <summary>Set by Application.Quit; the host then ends the run.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>Where Debug output goes; the host may point it elsewhere.</summary>
        public static TextWriter log { get; set; } = Console.Out;

        /// <summary>The device's data folder: DATA_PATH, or ./data.</summary>
        internal static string dataPath
        {
            get
            {
                var path = Path.GetFullPath(Environment.GetEnvironmentVariable("DATA_PATH") ?? "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        #region loading and lifecycle

        internal static void BeginLoading() { _LoadingDepth++; }

        /// <summary>When the outermost load ends, active new behaviours get Awake then OnEnable.</summary>
        internal static void EndLoading()
        {
            if (--_LoadingDepth > 0)
            {
                return;
            }
            while (_PendingAwake.Count > 0)
            {
                var batch = _PendingAwake.ToArray();
                _PendingAwake.Clear();
                foreach (var mb in batch)
                {
                    if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy)
                    {
                        Awaken(mb);
                    }
                }
            }
        }

        internal static SceneData SceneForNewObject()
        {
            if (buildingScene != null)
            {
                return buildingScene;
            }
            return scenes.Count > 0 ? scenes[0] : null;
        }

        internal static void OnComponentAdded(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            _Behaviours.Add(mb);
            _PendingAwake.Add(mb);
        }

        private static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
            {
                Enable(mb);
            }
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (_Enabled.Add(mb))
            {
                Send(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (_Enabled.Remove(mb))
            {
                Send(mb, "OnDisable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            var list = new List<MonoBehaviour>();
            Collect(go, list);
            foreach (var mb in list)
            {
                if (mb.destroyed)
                {
                    continue;
                }
                if (active)
                {
                    if (!mb.awoken)
                    {
                        if (_LoadingDepth == 0)
                        {
                            Awaken(mb);
                        }
                    }
                    else if (mb.enabled)
                    {
                        Enable(mb);
                    }
                }
                else
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
        }

        private static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    list.Add(mb);
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, list);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            var mb = behaviour as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                Enable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        internal static void OnComponentDestroyed(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            Disable(mb);
            if (mb.awoken)
            {
                Send(mb, "OnDestroy");
            }
            StopCoroutines(mb);
            _Behaviours.Remove(mb);
            _PendingAwake.Remove(mb);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_DestroyQueue.Contains(obj))
            {
                _DestroyQueue.Add(obj);
            }
        }

        /// <summary>Takes the object tree out of every scene: a prefab that is never awoken.</summary>
        public static void MakeAsset(GameObject go)
        {
            go.transform.SetParentRaw(null);
            go.sceneData?.roots.Remove(go);
            go.sceneData = null;
            go.isAsset = true;
        }

        #endregion

        #region messages

        private static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && (paramCount < 0 || m.GetParameters().Length == paramCount))
                    {
                        found = m;
                        break;
                    }
                }
            }
            _Methods[key] = found;
            return found;
        }

        private static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                var result = m.Invoke(mb, args);
                if (result is IEnumerator routine && name == "Start")
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Calls a method by name with no argument or with value; false when it has none.</summary>
        internal static bool InvokeMessage(MonoBehaviour mb, string name, object value, bool withValue)
        {
            var m = (withValue && value != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
            if (m == null)
            {
                return false;
            }
            var ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args[0] = value == null ? (pt.IsValueType ? Activator.CreateInstance(pt) : null) : (pt.IsInstanceOfType(value) ? value : Convert.ChangeType(value, pt));
            }
            try
            {
                var result = m.Invoke(mb, args);
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Sends a message with its arguments to every awoken behaviour (e.g. OnApplicationPause).</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in _Behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken)
                {
                    Send(mb, name, args);
                }
            }
        }

        /// <summary>The awoken, active behaviours in creation order.</summary>
        public static IEnumerable<MonoBehaviour> behaviours
        {
            get
            {
                foreach (var mb in _Behaviours.ToArray())
                {
                    if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                    {
                        yield return mb;
                    }
                }
            }
        }

        #endregion

        #region coroutines and invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            _Coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _Coroutines.ToArray())
            {
                if (co.owner == owner)
                {
                    co.Stop();
                }
            }
            _Invokes.RemoveAll(i => i.target == owner);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            _Invokes.Add(new InvokeCall { target = target, method = method, time = time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            _Invokes.RemoveAll(i => i.target == target && i.method == method);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _Coroutines.ToArray())
            {
                if (!co.finished && co.IsReady(endOfFrame))
                {
                    co.Step();
                }
            }
            _Coroutines.RemoveAll(c => c.finished);
        }

        private static void RunInvokes()
        {
            foreach (var call in _Invokes.ToArray())
            {
                if (call.time <= time)
                {
                    _Invokes.Remove(call);
                    if (!call.target.destroyed)
                    {
                        InvokeMessage(call.target, call.method, null, false);
                    }
                }
            }
        }

        #endregion

        /// <summary>Runs the action in the next frame, after the coroutines (an outside callback).</summary>
        internal static void Post(Action action)
        {
            _Posted.Add(action);
        }

        internal static void MarkDirty(UI.Graphic graphic)
        {
            if (!_DirtyGraphics.Contains(graphic))
            {
                _DirtyGraphics.Add(graphic);
            }
        }

        /// <summary>Runs one frame of 1/60 s, scaled by Time.timeScale.</summary>
        public static void Frame()
        {
            frameCount++;
            float dt = FrameTime * timeScale;
            time += dt;
            unscaledTime += FrameTime;

            _FixedAccumulator += dt;
            // The fixed steps run before the Start pass and skip behaviours not yet started, so a
            // new behaviour gets its first FixedUpdate only in the frame after its Start; in
            // Unity, Start comes before the first FixedUpdate within the same frame.
            while (_FixedAccumulator >= 0.02f - 1e-6f)
            {
                _FixedAccumulator -= 0.02f;
                _InFixedStep = true;
                foreach (var mb in _Behaviours.ToArray())
                {
                    if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                    {
                        Send(mb, "FixedUpdate");
                    }
                }
                _InFixedStep = false;
            }

            foreach (var mb in _Behaviours.ToArray())
            {
                if (mb.awoken && !mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }

            foreach (var mb in _Behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }

            RunCoroutines(false);
            RunInvokes();
            foreach (var action in _Posted.ToArray())
            {
                _Posted.Remove(action);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            SceneManager.Progress();

            foreach (var mb in _Behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    Send(mb, "LateUpdate");
                }
            }

            RunCoroutines(true);
            foreach (var g in _DirtyGraphics.ToArray())
            {
                if (!g.destroyed)
                {
                    g.Rebuild();
                }
            }
            _DirtyGraphics.Clear();

            while (_DestroyQueue.Count > 0)
            {
                var batch = _DestroyQueue.ToArray();
                _DestroyQueue.Clear();
                foreach (var obj in batch)
                {
                    obj.DestroyNow();
                }
            }
            SceneManager.Progress();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Frame();
            }
        }
    }
}
