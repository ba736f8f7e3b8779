// Stand-in for the Android bridge that EasySQLiteManager asks for folders: the current activity
// answers folders under DATA_PATH.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _Path;

        internal AndroidJavaObject(string path) { _Path = path; }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject(null);
            }
            throw new NotSupportedException(fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getExternalFilesDir": return (T)(object)Folder(Engine.dataPath);
                case "getFilesDir": return (T)(object)Folder(Path.Combine(Engine.dataPath, "files"));
                case "getCacheDir":
                case "getExternalCacheDir": return (T)(object)Folder(Path.Combine(Engine.dataPath, "cache"));
                case "getCanonicalPath": return (T)(object)Path.GetFullPath(_Path);
            }
            throw new NotSupportedException(methodName);
        }

        private static AndroidJavaObject Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new AndroidJavaObject(path);
        }

        /// <summary>
        /// Releases nothing here; Unity's Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored here; Unity's AndroidJavaClass looks up that Java class.
        /// </summary>
        public AndroidJavaClass(string className) : base(null) { }
    }
}
