// Stand-in for UnityEngine.Application: the data folder, frame-rate setting and the quit request the host reads.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static int _targetFrameRate = -1;

        internal static void Reset()
        {
            _targetFrameRate = -1;
        }

        /// <summary>$UNITY_PERSISTENT_DATA_PATH if set, else a folder under the user's home; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-standin", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate
        {
            get { return _targetFrameRate; }
            set { _targetFrameRate = value; }
        }

        /// <summary>No browser here: nothing opens.</summary>
        public static void OpenURL(string url)
        {
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }
}
