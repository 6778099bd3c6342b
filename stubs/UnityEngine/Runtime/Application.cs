// Stand-in for the Unity engine (UnityEngine): Application (platform, paths, log callbacks, quit, level loading),
// with settable values for the start program and tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug.Log*/LogException message (the hook tests observe).</summary>
        public static event LogCallback logMessageReceived;

        static bool emitting;
        static readonly string defaultRoot = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
        static string persistentPath = Path.Combine(defaultRoot, "persistent");

        internal sealed class LevelLoad
        {
            public int index;
            public string name;
            public bool additive;
            public AsyncOperation operation;
        }

        internal static readonly List<LevelLoad> pendingLoads = new List<LevelLoad>();
        internal static bool quitRequested;

        /// <summary>The game runs as on an Android phone.</summary>
        public static RuntimePlatform platform { get; } = RuntimePlatform.Android;

        /// <summary>
        /// Always false in this stub, whereas Unity gives true when the game runs inside the
        /// Editor.
        /// </summary>
        public static bool isEditor { get; }

        public static bool isPlaying
        {
            // Fixed at true, unlike Unity, which gives false in the Editor outside Play mode.
            get { return true; }
        }

        /// <summary>Settable; PlayerPrefs keeps its file here. Default: [temp]/UnityEngineStandIn/persistent.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set
            {
                persistentPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static string temporaryCachePath { get; } = Path.Combine(defaultRoot, "cache");

        /// <summary>
        /// Fixed value here; Unity reports the device's current network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Fixed to English, where Unity reports the language of the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;

        /// <summary>URLs passed to OpenURL, in order (nothing is opened).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        /// <summary>The frame driver sends OnApplicationQuit at the end of the frame and stops running frames.</summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void Emit(string message, LogType type, string stackTrace = "")
        {
            if (PlayerLoop.LogToConsole)
            {
                Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
            }
            if (emitting)
            {
                return;
            }
            emitting = true;
            try
            {
                if (logMessageReceived != null)
                {
                    logMessageReceived(message, stackTrace, type);
                }
            }
            finally
            {
                emitting = false;
            }
        }

        public static int loadedLevel { get; private set; }

        public static string loadedLevelName { get; private set; } = "";

        public static bool isLoadingLevel
        {
            get { return pendingLoads.Count > 0; }
        }

        public static void LoadLevel(string name)
        {
            Queue(name, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Queue(name, true);
        }

        /// <summary>Level loads run at the start of the next frame; names map to indices via PlayerLoop.Levels.</summary>
        static AsyncOperation Queue(string name, bool additive)
        {
            List<string> levels = PlayerLoop.Levels;
            int index = levels.IndexOf(name);
            // An unknown name is appended to PlayerLoop.Levels with a new index, where Unity
            // refuses to load a level missing from the build settings.
            if (index < 0)
            {
                levels.Add(name);
                index = levels.Count - 1;
            }
            LevelLoad load = new LevelLoad { index = index, name = name, additive = additive, operation = new AsyncOperation() };
            pendingLoads.Add(load);
            return load.operation;
        }

        internal static void Loaded(LevelLoad load)
        {
            loadedLevel = load.index;
            loadedLevelName = load.name;
            load.operation.done = true;
        }

        internal static void ResetState()
        {
            pendingLoads.Clear();
            quitRequested = false;
            loadedLevel = 0;
            loadedLevelName = "";
            OpenedUrls.Clear();
        }
    }
}
