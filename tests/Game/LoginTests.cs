/*
 * Covers logging in from the connection panel: a first Play with the servers up, Play with their
 * ports closed, a Facebook attempt that gets no sign-in, and forgetting the account. Each test
 * checks the server's Store, where users are found under "secret:" plus the client's secret,
 * against the client's Game state and the connection panel's buttons. Button reads the connection
 * panel's buttons only while that panel is on top, so RunUntil can poll it from the first frame.
 */
using System.Linq;
using Photon.MmoDemo.Client;
using UnityEngine;
using Xunit;
using static Tests.Jobs.PanelJobTests;

namespace Tests.Jobs
{
    /// <summary>Jobs 1-3: connect and log in from ConnectionPanel, Facebook login, forget the account.</summary>
    [Collection("Game server port 5055")]
    public class LoginTests
    {
        [Fact]
        public void PlayLogsInAndEntersTheTutorialDungeon()
        {
            using (var h = new GameHarness())
            {
                // EnterWorld presses Play and waits for the entered world and a started avatar. A
                // new player lands in the tutorial dungeon.
                h.EnterWorld();

                Assert.Equal(h.Server.Data.TutorialScene, h.Levels.Last());
                Assert.True(h.Game.IsTutorialDungeon);
                // The record stored under "secret:" plus the client's secret must be the user the
                // client now holds.
                var record = h.Server.Store.ByKey["secret:" + h.Game.ClientSecret];
                Assert.Equal(record.User.UserID, h.Controller.UserInformation.UserID);
                Assert.True(GameController.HasClientEverConnected);
                Assert.Null(h.MessageText);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void PlayWithNoServerShowsConnectionFailedAndOkLetsPlayRetry()
        {
            // withServer false leaves the game ports closed, so the connection attempt started by
            // Play fails.
            using (var h = new GameHarness(withServer: false))
            {
                h.RunUntil(Host.Boot.PressPlay);
                h.RunUntil(() => h.MessageText != null);

                Assert.Equal(PriroRex.String("UI_CONNECTION_FAILED"), MessageBox.current.Title);
                Assert.StartsWith(PriroRex.String("UI_SERVER_MAINTENANCE_MESSAGE"), h.MessageText);

                // OK on the failure box closes it. Two frames let the connection panel show Play
                // again.
                UICamera.Click(Get<UIButton>(MessageBox.current, "buttonOne").gameObject);
                h.Run(2);

                Assert.Null(h.MessageText);
                Assert.IsType<ConnectionPanel>(h.TopPanel);
                Assert.True(Button(h, "PlayButton").activeInHierarchy);

                // The box's OK ends the attempt: Play tries again.
                Assert.True(Host.Boot.PressPlay());
                h.RunUntil(() => h.MessageText != null);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void FacebookLoginFailsCleanlyAndPlayStillLogsInAsGuest()
        {
            using (var h = new GameHarness())
            {
                // Polls until the connection panel is on top with Play active. Button returns null
                // before that.
                h.RunUntil(() => Button(h, "PlayButton") != null && Button(h, "PlayButton").activeInHierarchy);
                Assert.True(Button(h, "FacebookButton").activeInHierarchy);

                ((ConnectionPanel)h.TopPanel).OnFacebookButtonPressed();
                // Thirty frames give the Facebook attempt time to end. Afterwards the game is
                // disconnected and the Store holds no key at all.
                h.Run(30);

                Assert.Equal(GameState.Disconnected, h.Game.State);
                Assert.Empty(h.Server.Store.ByKey);
                Assert.Null(h.MessageText);
                Assert.True(Button(h, "PlayButton").activeInHierarchy);
                Assert.True(Button(h, "FacebookButton").activeInHierarchy);

                h.EnterWorld();
                // A single key shows that only the guest login made a record, and the Facebook
                // attempt added none.
                Assert.Equal(new[] { "secret:" + h.Game.ClientSecret }, h.Server.Store.ByKey.Keys.ToArray());
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void ForgetAccountLogsInAsANewUser()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                // The first account's id and secret are kept to compare against the account made
                // after forgetting.
                string first = h.Controller.UserInformation.UserID, firstSecret = h.Game.ClientSecret;

                // The connection drops; the connection panel comes back and reconnects a returning player by itself.
                h.Controller.Disconnect();
                h.RunUntil(() => h.TopPanel is ConnectionPanel);
                ((ConnectionPanel)h.TopPanel).OnForgetAccountButtonPressed();
                // Waits for a world entered as a different user. This is the new account the
                // forget made.
                h.RunUntil(() => h.Game.State == GameState.WorldEntered && h.Controller.UserInformation.UserID != first);

                Assert.NotEqual(firstSecret, h.Game.ClientSecret);
                // ById holds two users: the forgotten one stays on the server and the new one is
                // added.
                Assert.Equal(2, h.Server.Store.ById.Count);
                Assert.Equal(h.Controller.UserInformation.UserID, h.Server.Store.ByKey["secret:" + h.Game.ClientSecret].User.UserID);
                h.AssertNoExceptions();
            }
        }

        /// <summary>
        /// Returns null while the connection panel is not on top, which lets callers poll it.
        /// </summary>
        private static GameObject Button(GameHarness h, string name)
        {
            var panel = h.TopPanel as ConnectionPanel;
            return panel == null ? null : Get<GameObject>(panel, name);
        }
    }
}
