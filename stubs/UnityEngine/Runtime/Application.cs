// Stand-in for the Unity engine (UnityEngine): Application (platform, paths, log callbacks, quit, level loading),
// with settable values for the start program and tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug.Log*/LogException message (the hook tests observe).</summary>
        public static event LogCallback logMessageReceived;

        static LogCallback registeredCallback;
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

        /// <summary>Default Android; settable by the start/tests.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isEditor { get; set; }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string dataPath { get; set; } = Path.Combine(defaultRoot, "Data");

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

        public static string temporaryCachePath { get; set; } = Path.Combine(defaultRoot, "cache");

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string version { get; set; } = "1.0";

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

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

        public static void RegisterLogCallback(LogCallback handler)
        {
            registeredCallback = handler;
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
                if (registeredCallback != null)
                {
                    registeredCallback(message, stackTrace, type);
                }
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
            Queue(-1, name, false);
        }

        public static void LoadLevel(int index)
        {
            Queue(index, null, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Queue(-1, name, true);
        }

        public static void LoadLevelAdditive(int index)
        {
            Queue(index, null, true);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Queue(-1, name, false);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return Queue(index, null, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Queue(-1, name, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            return Queue(index, null, true);
        }

        /// <summary>Level loads run at the start of the next frame; names map to indices via PlayerLoop.Levels.</summary>
        static AsyncOperation Queue(int index, string name, bool additive)
        {
            List<string> levels = PlayerLoop.Levels;
            if (name == null)
            {
                name = index >= 0 && index < levels.Count ? levels[index] : "Level" + index;
            }
            else
            {
                index = levels.IndexOf(name);
                if (index < 0)
                {
                    levels.Add(name);
                    index = levels.Count - 1;
                }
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
