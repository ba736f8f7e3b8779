// Stand-in for UnityEngine.SceneManagement: scenes are registered by name with a builder (the host
// does it); async loads progress over frames and hold at 0.9 until activation is allowed.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    internal class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        private readonly SceneData _Data;

        internal Scene(SceneData data) { _Data = data; }

        public string name { get { return _Data?.name; } }
    }

    public static class SceneManager
    {
        private class LoadOperation : AsyncOperation
        {
            public string sceneName;
            public LoadSceneMode mode;
            public bool unload;
        }

        public static int sceneCount { get { return Engine.scenes.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(Engine.scenes[index]); }

        /// <summary>Names a scene and the code that builds its objects.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            Engine.sceneBuilders[sceneName] = build;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.sceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new LoadOperation { sceneName = sceneName, mode = mode };
            Engine.sceneOperations.Add(op);
            return op;
        }

        /// <summary>Builds the scene now, as a synchronous load does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The scene is built at once here, and in Single mode the current scenes' objects are
            // destroyed immediately, while Unity's synchronous LoadScene finishes loading in the
            // next frame.
            Activate(sceneName, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var data = Engine.scenes.Find(s => s.name == sceneName);
            if (data == null)
            {
                return null;
            }
            foreach (var root in data.roots.ToArray())
            {
                Object.Destroy(root);
            }
            var op = new LoadOperation { sceneName = sceneName, unload = true };
            Engine.sceneOperations.Add(op);
            return op;
        }

        private static void Activate(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var other in Engine.scenes.ToArray())
                {
                    foreach (var root in other.roots.ToArray())
                    {
                        Object.DestroyImmediate(root);
                    }
                    Engine.scenes.Remove(other);
                }
            }
            var data = new SceneData { name = sceneName };
            Engine.scenes.Add(data);
            Engine.BeginLoading();
            Engine.buildingScene = data;
            try
            {
                Engine.sceneBuilders[sceneName]();
            }
            finally
            {
                Engine.buildingScene = null;
                Engine.EndLoading();
            }
        }

        internal static void Progress()
        {
            foreach (LoadOperation op in Engine.sceneOperations.ToArray())
            {
                if (op.unload)
                {
                    var data = Engine.scenes.Find(s => s.name == op.sceneName);
                    if (data != null && data.roots.TrueForAll(r => r.destroyed))
                    {
                        Engine.scenes.Remove(data);
                    }
                    op.progressValue = 1f;
                    op.done = data == null || !Engine.scenes.Contains(data);
                }
                else if (op.progressValue < 0.9f)
                {
                    op.progressValue = Math.Min(0.9f, op.progressValue + 0.3f);
                }
                else if (op.allowSceneActivation)
                {
                    Engine.sceneOperations.Remove(op);
                    Activate(op.sceneName, op.mode);
                    op.progressValue = 1f;
                    op.done = true;
                }
                if (op.done)
                {
                    Engine.sceneOperations.Remove(op);
                }
            }
        }
    }
}
