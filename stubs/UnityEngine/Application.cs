// Stand-in for UnityEngine.Application: folders under DATA_PATH, the build's StreamingAssets,
// OpenURL printed and Quit handed to the host.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Engine.dataPath; } }

        public static string temporaryCachePath { get { return Path.Combine(Engine.dataPath, "cache"); } }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>
        /// Fixed here; Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void OpenURL(string url) { Engine.log.WriteLine("OpenURL: " + url); }

        public static void Quit() { Engine.quitRequested = true; }
    }
}
