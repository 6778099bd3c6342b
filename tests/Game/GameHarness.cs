using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using Host;
using Photon.MmoDemo.Client;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// The game booted as host/Boot does, with the game server stand-in in-process (a fresh store each time) and the
    /// content server (started once). Frames run on the test's thread; Dispose forgets the engine's world.
    /// Tests using it belong to the collection "Game server port 5055".
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        private static readonly object ContentLock = new object();
        private static bool contentStarted;

        public readonly Server Server;
        public readonly GameController Controller;
        public readonly List<string> Log = new List<string>();
        public readonly List<string> ServerLog = new List<string>();

        /// <summary>The levels loaded (not additively), in order.</summary>
        public readonly List<string> Levels = new List<string>();
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Boots the game; withServer false leaves the servers' ports closed.</summary>
        public GameHarness(bool withServer = true, Action<Server> setUp = null)
        {
            lock (ContentLock)
            {
                if (!contentStarted)
                {
                    ContentServer.Start(8080);
                    contentStarted = true;
                }
            }

            PlayerLoop.Reset();
            ResetMessageBoxes();
            PlayerLoop.LogToConsole = false;
            Application.logMessageReceived += this.OnLog;
            PlayerLoop.LevelLoading += this.OnLevelLoading;
            if (withServer)
            {
                this.Server = new Server { Log = line => { lock (this.ServerLog) { this.ServerLog.Add(line); } } };
                if (setUp != null)
                {
                    setUp(this.Server);
                }

                this.Server.Start(Server.DefaultMasterPort, Server.DefaultGamePort);
            }

            Boot.Configure(this.dataPath);
            this.Controller = Boot.CreateScene();
        }

        public Photon.MmoDemo.Client.Game Game
        {
            get { return this.Controller.Game; }
        }

        /// <summary>The panel on top of NGUIManager's stack (null when none).</summary>
        public NGPanel TopPanel
        {
            get { return this.Controller.UIManager.PeekMenu(); }
        }

        /// <summary>The text of the message box showing now (null when none).</summary>
        public string MessageText
        {
            get { return MessageBox.current != null ? MessageBox.current.Text : null; }
        }

        /// <summary>Runs frames until condition holds; fails after timeout seconds, showing the log's tail.</summary>
        public void RunUntil(Func<bool> condition, double timeout = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < timeout && !PlayerLoop.HasQuit, "timed out (level \"" + Application.loadedLevelName
                    + "\", panel " + this.TopPanel + ", box " + this.MessageText + "):\n" + this.Tail());
                PlayerLoop.RunFrame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs a number of frames (letting replies arrive).</summary>
        public void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                PlayerLoop.RunFrame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Presses Play once it shows and runs until the world is entered and the avatar started.</summary>
        public GameController EnterWorld()
        {
            bool entered = false;
            this.Game.ServerEvents.WorldEntered += first => entered = true;
            this.RunUntil(Boot.PressPlay);
            this.RunUntil(() => entered && this.Controller.PlayerComponent != null && this.Controller.PlayerComponent.PlayerState != null);
            return this.Controller;
        }

        /// <summary>Fails on a logged exception, except those whose text holds one of the known strings.</summary>
        public void AssertNoExceptions(params string[] known)
        {
            Assert.False(this.Log.Any(l => l.StartsWith("Exception", StringComparison.Ordinal) && !known.Any(l.Contains)), this.Tail());
        }

        /// <summary>The end of the game's log and of the server's.</summary>
        public string Tail()
        {
            lock (this.ServerLog)
            {
                return string.Join("\n", this.Log.Skip(this.Log.Count - 40)) + "\nserver:\n" + string.Join("\n", this.ServerLog.Skip(this.ServerLog.Count - 15));
            }
        }

        public void Dispose()
        {
            Application.logMessageReceived -= this.OnLog;
            PlayerLoop.LevelLoading -= this.OnLevelLoading;
            this.Game.Disconnect();
            if (this.Server != null)
            {
                this.Server.Stop();
            }

            PlayerLoop.Reset();
            ResetMessageBoxes();
            Directory.Delete(this.dataPath, true);
        }

        private void OnLevelLoading(int index, string name, bool additive)
        {
            if (!additive)
            {
                this.Levels.Add(name);
            }
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            this.Log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stackTrace : string.Empty));
        }

        /// <summary>MessageBox keeps its queue and shown box in statics, which outlive the engine's world.</summary>
        private static void ResetMessageBoxes()
        {
            const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            object pending = typeof(MessageBox).GetField("pending", Static).GetValue(null);
            pending.GetType().GetMethod("Clear").Invoke(pending, null);
            MessageBox.StackPaused = false;
            typeof(MessageBox).GetProperty("current", Static).SetValue(null, null);
        }
    }
}
