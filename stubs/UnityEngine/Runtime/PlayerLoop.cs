// Stand-in for the Unity engine (UnityEngine): the frame driver. In Unity the engine's player loop runs the
// frames itself (Start, Update, coroutines, LateUpdate, end-of-frame destroys); there is no engine here, so
// the stand-in exposes that loop for the start program and tests to call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> assets = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        /// <summary>True while clones/prefabs are built: new GameObjects stay out of the scene.</summary>
        internal static bool building;
        static bool quitSent;

        sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        /// <summary>Seconds per frame (Time.deltaTime).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Echo Debug.Log* messages to the console (on by default).</summary>
        public static bool LogToConsole = true;

        /// <summary>Level names by build index, used for loadedLevel and loadedLevelName.</summary>
        public static readonly List<string> Levels = new List<string>();

        /// <summary>Raised when a level load runs (after the old scene is unloaded, before OnLevelWasLoaded):
        /// (index, name, additive). The start builds the level's objects here.</summary>
        public static event Action<int, string, bool> LevelLoading;

        /// <summary>True once Application.Quit was seen and OnApplicationQuit was sent.</summary>
        public static bool HasQuit
        {
            get { return quitSent; }
        }

        /// <summary>Runs one frame: level load, Time, trigger messages, WaitForFixedUpdate, Start, Update, Invoke, coroutines,
        /// LateUpdate, destroys, WaitForEndOfFrame, destroys, quit.</summary>
        public static void RunFrame()
        {
            if (quitSent)
            {
                return;
            }
            LoadPendingLevels();
            // Time moves by the fixed FrameStep each frame, whatever time really passed, unlike
            // Unity, where deltaTime is the measured time of the last frame.
            Time.Advance(FrameStep);
            // Trigger enter and exit messages are worked out once per frame, before any scripts
            // run. In Unity they come from the physics simulation on its fixed timestep, which can
            // run zero, one or several times in a frame.
            Physics.CheckTriggers();
            // WaitForFixedUpdate coroutines resume once in every frame. No FixedUpdate message is
            // ever sent to scripts, unlike Unity, which calls FixedUpdate on each fixed physics
            // step.
            Coroutine.Run(Coroutine.Phase.Fixed);
            for (int pass = 0; pass < 10 && RunStarts(); pass++)
            {
            }
            SendToActive("Update");
            RunInvokes();
            Coroutine.Run(Coroutine.Phase.AfterUpdate);
            SendToActive("LateUpdate");
            RunDestroys();
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            RunDestroys();
            if (Application.quitRequested && !quitSent)
            {
                quitSent = true;
                SendToAll("OnApplicationQuit");
                PlayerPrefs.Save();
            }
        }

        /// <summary>Sends a message (e.g. "OnApplicationPause", true) to every script on an active object, as Unity
        /// does for application events.</summary>
        public static void SendToAll(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && mb.owner.activeInHierarchy)
                {
                    Send(mb, message, arg);
                }
            }
        }

        /// <summary>Forgets the whole world without sending messages: objects, prefabs, registered resources, invokes,
        /// coroutines, Time, touches, quit state and the loaded level. Settings (FrameStep, LogToConsole, Levels,
        /// LevelLoading, Application values and log handlers, PlayerPrefs) are kept.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            foreach (Object o in assets)
            {
                o.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            assets.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            Coroutine.running.Clear();
            Resources.registered.Clear();
            Time.Reset();
            Application.ResetState();
            quitSent = false;
        }

        /// <summary>Turns a GameObject tree into a prefab/asset: out of the scene (no more messages, not found),
        /// root active. Instantiate it to get live copies. Build it inactive to avoid Awake/OnEnable on the prefab.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            if (root.activeInHierarchy)
            {
                Deactivate(root);
            }
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.inScene = false;
            }
            root.activeFlag = true;
            return root;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
            foreach (Object o in assets.ToArray())
            {
                if (!o.destroyed && type.IsInstanceOfType(o))
                {
                    yield return o;
                }
            }
        }

        internal static void Send(Object target, string message, object arg = null)
        {
            object result = Messages.Call(target, message, arg, false);
            if (result is IEnumerator && target is MonoBehaviour)
            {
                Coroutine.Start((MonoBehaviour)target, (IEnumerator)result, null);
            }
        }

        static void LoadPendingLevels()
        {
            while (Application.pendingLoads.Count > 0)
            {
                Application.LevelLoad load = Application.pendingLoads[0];
                if (!load.additive)
                {
                    foreach (GameObject go in gameObjects.ToArray())
                    {
                        if (!go.destroyed && go.inScene && !go.keepOnLoad && (object)go.transform.parentT == null)
                        {
                            DestroyNow(go);
                        }
                    }
                }
                if (LevelLoading != null)
                {
                    LevelLoading(load.index, load.name, load.additive);
                }
                Application.pendingLoads.RemoveAt(0);
                Application.Loaded(load);
                SendToAll("OnLevelWasLoaded", load.index);
            }
        }

        static bool RunStarts()
        {
            bool any = false;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && !mb.destroyed && mb.onEnableSent)
                {
                    mb.started = true;
                    any = true;
                    Send(mb, "Start");
                }
            }
            return any;
        }

        static void SendToActive(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.onEnableSent && !mb.destroyed)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>Awake (first time) and OnEnable for the scripts of an object tree that just became active.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeFlag || go.destroyed || !go.inScene)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && go.activeInHierarchy)
                {
                    Activate((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || !mb.owner.activeInHierarchy)
                {
                    return;
                }
            }
            if (mb.enabledFlag && !mb.onEnableSent)
            {
                mb.onEnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        /// <summary>OnDisable for the scripts of an object tree going inactive; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (!go.activeFlag)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    Disable(mb);
                    Coroutine.Stop(mb, x => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.onEnableSent)
            {
                mb.onEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
            {
                if (p.Value <= Time.time)
                {
                    pendingDestroy.Remove(p);
                    if (Object.Alive(p.Key))
                    {
                        DestroyNow(p.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if ((object)go != null)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                Transform parent = go.transform.parentT;
                if ((object)parent != null)
                {
                    parent.children.Remove(go.transform);
                }
            }
            else if ((object)comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                DestroyComponent(comp);
                comp.owner.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
                assets.Remove(obj);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && !mb.destroyed)
            {
                Disable(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                Coroutine.Stop(mb, x => true);
                CancelInvoke(mb, null);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == target && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.due > Time.time)
                {
                    continue;
                }
                invokes.Remove(e);
                if (Object.Alive(e.target))
                {
                    Messages.Call(e.target, e.method, null, true);
                }
            }
        }
    }
}
