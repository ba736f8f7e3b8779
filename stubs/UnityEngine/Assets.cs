// Stand-ins for the engine's assets (sprites, clips, fonts, text) and Resources: art is a blank
// placeholder named by its path.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Font : Object { }

    public class TextAsset : Object
    {
        /// <summary>
        /// Settable here; Unity's TextAsset.text is read-only.
        /// </summary>
        public string text { get; set; } = string.Empty;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        internal bool done;

        public float progress { get { return progressValue; } }

        public bool isDone { get { return done; } }

        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static bool IsArt(Type type)
        {
            return type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Font);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>A blank asset named by the path for art; nothing for other kinds.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!IsArt(systemTypeInstance))
            {
                return null;
            }
            var asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = path;
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Finished on return here; Unity's request can complete on a later frame.
            return new ResourceRequest { asset = Load<T>(path), progressValue = 1f, done = true };
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { progressValue = 1f, done = true };
        }
    }
}
