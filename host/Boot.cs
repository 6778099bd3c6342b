// The start: does what Unity does when it opens the game. It builds the boot scene's objects (GameController,
// AudioController and MusicController, the UI root with NGUIManager and its UICamera), builds each level's objects as the level loads
// (a UI root everywhere; nav mesh, camera, a tutorial manager, and in the tutorial level its triggers, in worlds; the gacha
// stage), and runs frames through the engine stand-in's PlayerLoop (WorldParts holds the models and the HUD's parts).
// Scenes and art are not written: what they hold is a blank placeholder.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;

namespace Host
{
    public static class Boot
    {
        public const string DisconnectedLevel = "Disconnected";
        public const string GachaLevel = "dng_castle_gacha";

        /// <summary>
        /// Settings as they are on the device before the game opens: saved data under dataPath, and
        /// ConnectionPanel's server type: localhost, or Custom with the given "host:port".
        /// </summary>
        public static void Configure(string dataPath, string serverAddress = null)
        {
            Application.persistentDataPath = dataPath;
            Type serverType = typeof(ConnectionPanel).GetNestedType("ServerType", BindingFlags.NonPublic);
            PlayerPrefs.SetInt("serverType", (int)Enum.Parse(serverType, serverAddress == null ? "localhost" : "Custom"));
            if (serverAddress != null)
            {
                PlayerPrefs.SetString("address", serverAddress);
            }

            PlayerLoop.LevelLoading -= BuildLevel;
            PlayerLoop.LevelLoading += BuildLevel;
        }

        /// <summary>The boot scene; its scripts wake now and start on the first frame.</summary>
        public static GameController CreateScene()
        {
            RegisterPreconnectDictionaries();
            WorldParts.RegisterModels();

            GameObject audio = Placeholders.NewObject("AudioController");
            Placeholders.Add(audio, typeof(AudioController));
            // The music player, kept across levels with the audio controller.
            GameObject music = Placeholders.NewObject("MusicController", audio);
            music.AddComponent<AudioSource>();
            Placeholders.Add(music, typeof(MusicController));

            GameObject uiRoot = CreateUIRoot();

            GameObject controller = Placeholders.NewObject("GameController");
            var gameController = controller.AddComponent<GameController>();
            Layout.Set(gameController, "actorPrefab", Placeholders.Prefab("Actor", typeof(Actor)));
            Layout.Set(gameController, "playerPrefab", Placeholders.Prefab("Player", typeof(Player), typeof(PlayerInput), typeof(PlayerTarget),
                typeof(PlayerSoundController), typeof(PlayerWarningMessages), typeof(POIController), typeof(CausatumScheduler)));
            // The client's version, which the build writes into its asset: the game assembly's.
            var version = ScriptableObject.CreateInstance<ClientVersionDataContainer>();
            version.clientVersion = typeof(GameController).Assembly.GetName().Version.ToString(3);
            Layout.Set(gameController, "clientVersionData", version);
            Placeholders.Fill(gameController);

            audio.SetActive(true);
            Activate(uiRoot);
            controller.SetActive(true);
            return gameController;
        }

        /// <summary>PlayerLoop.LevelLoading: the objects of the level being loaded.</summary>
        public static void BuildLevel(int index, string name, bool additive)
        {
            if (name == GachaLevel)
            {
                GameObject stage = Placeholders.NewObject("GachaPullVisualizer");
                Placeholders.Add(stage, typeof(GachaPullVisualizer));
                // The stage's crystal is a mesh; its script colours the mesh's material.
                foreach (GachaSummoningCrystal crystal in stage.GetComponentsInChildren<GachaSummoningCrystal>(true))
                {
                    crystal.gameObject.AddComponent<MeshRenderer>();
                }

                stage.SetActive(true);
                return;
            }

            GameObject uiRoot = CreateUIRoot();
            if (name != DisconnectedLevel)
            {
                GameObject camera = Placeholders.NewObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
                Placeholders.Add(camera, typeof(CameraController));
                camera.SetActive(true);

                GameObject navMesh = Placeholders.NewObject("NavMesh");
                var holder = navMesh.AddComponent<NavMeshHolder>();
                holder.DataContainer = ScriptableObject.CreateInstance<NavMeshDataContainer>();
                holder.DataContainer.navMeshData = new byte[0];
                navMesh.SetActive(true);

                if (name.IndexOf("tutorial", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    GameObject tutorial = Placeholders.NewObject("TutorialDungeonManager");
                    WorldParts.AddTutorialTriggers((TutorialDungeonManager_V2)Placeholders.Add(tutorial, typeof(TutorialDungeonManager_V2)));
                    tutorial.SetActive(true);
                }
                else
                {
                    // The screen tutorials, which GameController runs in the town.
                    GameObject tutorials = Placeholders.NewObject("TutorialManager");
                    Placeholders.Add(tutorials, typeof(TutorialManager));
                    tutorials.SetActive(true);
                }
            }

            Activate(uiRoot);
        }

        /// <summary>
        /// Runs frames until the game quits or maxFrames, calling beforeFrame before each; a little real time after
        /// each frame lets network replies arrive. Returns the frames run.
        /// </summary>
        public static int Run(int maxFrames, Action beforeFrame)
        {
            int frames = 0;
            while (frames < maxFrames && !PlayerLoop.HasQuit)
            {
                beforeFrame();
                PlayerLoop.RunFrame();
                frames++;
                Thread.Sleep(2);
            }

            return frames;
        }

        /// <summary>Presses ConnectionPanel's Play button, as its button does, once it shows; true if pressed.</summary>
        public static bool PressPlay()
        {
            NGUIManager ui = GameController.Instance != null ? GameController.Instance.UIManager : null;
            var panel = ui != null ? ui.PeekMenu() as ConnectionPanel : null;
            var playButton = panel != null ? Layout.Get<GameObject>(panel, "PlayButton") : null;
            if (playButton == null || !playButton.activeInHierarchy)
            {
                return false;
            }

            panel.OnConnectButtonPressed();
            return true;
        }

        /// <summary>
        /// The strings shown before the language file is downloaded come with the app, as the
        /// resource "PreconnectDictionary_&lt;language&gt;": here, the served language files, copied
        /// beside the program.
        /// </summary>
        private static void RegisterPreconnectDictionaries()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Preconnect");
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(folder, "*.csv"))
            {
                var dictionary = ScriptableObject.CreateInstance<PreconnectDictionary>();
                using (var csv = new CsvReader(new StringReader(File.ReadAllText(file)), false))
                {
                    csv.MissingFieldAction = MissingFieldAction.ReplaceByNull;
                    while (csv.ReadNextRecord())
                    {
                        dictionary.dictionary.Add(new LocalizationEntry { key = csv[0], value = csv[1] });
                    }
                }

                Resources.Register("PreconnectDictionary_" + Path.GetFileNameWithoutExtension(file), dictionary);
            }
        }

        /// <summary>The UI root (UIRoot, UIPanel, UIDragDropRoot, UIHelpers, NGUIManager) with its camera (Camera, UICamera) and its HUD's parts, not yet active.</summary>
        private static GameObject CreateUIRoot()
        {
            GameObject root = Placeholders.NewObject("UI Root");
            root.AddComponent<UIRoot>();
            root.AddComponent<UIPanel>();
            // Where dragged items (crystals, heroes) go while they are dragged.
            root.AddComponent<UIDragDropRoot>();
            root.AddComponent<UIHelpers>();
            GameObject camera = Placeholders.NewObject("Camera", root);
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>();
            var manager = root.AddComponent<NGUIManager>();
            Layout.Set(manager, "cameraObject", camera);
            Placeholders.Fill(manager);
            PlayerLoop.MakePrefab(Layout.Get<GameObject>(manager, "HUDPanelPrefab"));
            return root;
        }

        /// <summary>
        /// Wakes a UI root; then each panel type NGUIManager.Awake registered gets its component on
        /// the prefab registered for it (the panels are made from the prefabs later).
        /// </summary>
        private static void Activate(GameObject uiRoot)
        {
            uiRoot.SetActive(true);
            var manager = uiRoot.GetComponent<NGUIManager>();
            var registry = Layout.Get<IDictionary>(manager, "MenuPrefabs");
            foreach (DictionaryEntry entry in registry)
            {
                var prefab = Layout.Get<GameObject>(entry.Value, "Prefab");
                Placeholders.Add(prefab, (Type)entry.Key);
                PlayerLoop.MakePrefab(prefab);
            }
        }
    }
}
