using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;
using Xunit;
using static Tests.Jobs.PanelJobTests;

namespace Tests.Jobs
{
    /// <summary>Jobs 4, 6, 11, 19: name, move, leave a dungeon, edit decks; each from the world entered.</summary>
    [Collection("Game server port 5055")]
    public class PlayerTests
    {
        [Fact]
        public void ChoosingANameTakesAValidOneAndRejectsTakenOrEmptyOnes()
        {
            // The setUp step stores a second account whose name is already "Taken" before the
            // player logs in, so that name is in use when it is submitted.
            using (var h = new GameHarness(setUp: s => s.Store.GetOrCreate("secret:other", s.Data).User.UserName = "Taken"))
            {
                // The player's record is named Anna before entering town, which is the text the
                // panel must open with.
                InTown(h, r => r.User.UserName = "Anna");
                // The options' change-name button opens the panel on the player's name.
                OpenOptions(h).OnChangeNameButtonPressed(); // as the prefab wires the button
                var panel = Assert.IsType<SelectNamePanel>(h.TopPanel);
                h.Run(2);
                var input = Get<UIInput>(panel, "nameInput");
                var submit = Get<UIButton>(panel, "submitButton");
                var error = Get<UILabel>(panel, "errorLabel");
                Assert.Equal("Anna", input.value);

                // An empty name fails the length rule on the client alone: submit is disabled and
                // the error shows the minimum and maximum lengths.
                Type(panel, input, "");
                Assert.False(submit.isEnabled);
                Assert.Equal(PriroRex.String("UI_INVALIDNAME_BODY", PriroRex.Number(GameConstants.PlayerNameMinLength), PriroRex.Number(GameConstants.PlayerNameMaxLength)), error.text);

                // "Taken" passes the client's check, so only the server can refuse it.
                Type(panel, input, "Taken");
                Assert.True(submit.isEnabled);
                panel.OnOkClicked();
                h.RunUntil(() => h.MessageText != null);
                Assert.Equal(PriroRex.String("UI_INVALIDNAME_EXISTS"), h.MessageText);
                // After the refusal the input holds another name that starts with the taken one.
                Assert.StartsWith("Taken", input.value);
                Assert.NotEqual("Taken", input.value);
                // Closing the message box leaves the name panel open for another try.
                UICamera.Click(Get<UIButton>(MessageBox.current, "buttonOne").gameObject);
                Assert.True(panel.gameObject.activeSelf);

                // The spaces around the name are dropped: both the client and the server record
                // end up with "Hero One".
                Type(panel, input, "  Hero One ");
                panel.OnOkClicked();
                h.RunUntil(() => !(h.TopPanel is SelectNamePanel));
                Assert.Equal("Hero One", h.Controller.UserInformation.UserName);
                // The server's store is keyed by "secret:" plus the client's secret.
                Assert.Equal("Hero One", h.Server.Store.ByKey["secret:" + h.Game.ClientSecret].User.UserName);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheJoystickWalksTheAvatarAndTheServerFollows()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                var input = h.Controller.PlayerComponent.GetComponent<PlayerInput>();
                Vector3 start = h.Controller.PlayerComponent.transform.position;

                // Began and then Update with the same direction, in the order a joystick drag
                // sends them.
                input.OnInputJoystickMoveBegan(Vector3.right);
                input.OnInputJoystickMoveUpdate(Vector3.right);
                // Waits on the server's position rather than the client's, so the movement is
                // known to have reached the server.
                h.RunUntil(() => ServerPosition(h)[0] > start.x + 1f);
                input.OnInputJoystickMoveEnded();
                // The twenty frames after the joystick ends let the last movement reach the server
                // before the two positions are compared.
                h.Run(20);

                Vector3 end = h.Controller.PlayerComponent.transform.position;
                Assert.True(end.x > start.x + 1f, "the avatar did not walk: " + end);
                // Precision 1 compares the two rounded to one decimal place, so 3.04 and 3.01 both
                // count as 3.0.
                Assert.Equal(end.x, ServerPosition(h)[0], 1);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void DyingInTheDungeonAndQuittingLeavesForTown()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                bool entered = false;
                // Subscribed after EnterWorld, so only a later entry (the return to town) sets the
                // flag.
                h.Game.ServerEvents.WorldEntered += first => entered = true;

                // Killed (the debug kill stands in for a monster): input stops, and the death panel follows the death animation.
                Operations.DebugKillPlayer();
                h.RunUntil(() => h.TopPanel is DeathPanel);
                Assert.False(h.Controller.PlayerComponent.PlayerInput.enabled);
                ((DeathPanel)h.TopPanel).OnQuitButtonPressed();
                h.RunUntil(() => entered);

                Assert.Equal(h.Server.Data.TownScene, h.Levels.Last());
                Assert.Equal(WorldType.Town, h.Game.WorldData.Type);
                // Dying and quitting marks the tutorial dungeon as done in the server's record.
                Assert.True(h.Server.Store.ByKey["secret:" + h.Game.ClientSecret].TutorialDungeonDone);
                Assert.False(h.TopPanel is DeathPanel);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void DraggingAHeroIntoTheDeckSavesItOnTheServer()
        {
            using (var h = new GameHarness())
            {
                var second = new SerializableHero { HeroDefinitionId = h.Server.Data.Heroes[1].Id };
                var third = new SerializableHero { HeroDefinitionId = h.Server.Data.Heroes[2].Id };
                UserRecord record = InTown(h, r => r.User.Heroes.AddRange(new[] { second, third }));

                UICamera.Click(h.Controller.UIManager.HUD.heroesButton);
                var panel = Assert.IsType<HeroDeckTeamPanel>(h.TopPanel);
                h.Run(2);
                var loadout = Get<LoadoutTab>(panel, "loadoutTab");
                // The card is looked up by hero instance id on every call, so each drag and assert
                // uses the item as it currently stands.
                Func<SerializableHero, HeroDropItem> card = hero => panel.heroDropItemList.Select(x => x.GetComponent<HeroDropItem>()).Single(x => x.HeroInstanceId == hero.HeroInstanceId);
                Drag(card(second), loadout.slot1Container.gameObject);
                Assert.Same(card(second), loadout.slot1Container.ContainedItem);

                // A hero dropped on a taken slot sends the one there back to the list, from where it takes another slot;
                // one dragged from its slot back onto the list leaves the deck.
                Drag(card(third), loadout.slot1Container.gameObject);
                Drag(card(second), loadout.slot2Container.gameObject);
                Assert.Same(card(third), loadout.slot1Container.ContainedItem);
                // Dragged back onto the inventory grid, the card leaves slot 1 and is parented to
                // the grid again.
                Drag(card(third), panel.InventoryGrid.gameObject);
                Assert.Null(loadout.slot1Container.ContainedItem);
                Assert.Same(panel.InventoryGrid.transform, card(third).transform.parent);

                panel.OnBackButtonClicked();
                // Going back saves the deck; the wait ends once the client's first deck shows the
                // second hero in Supporter2, the slot that slot2Container fills.
                h.RunUntil(() => h.Controller.UserInformation.Decks[0].GetInstanceIdForSlot(DeckSlot.Supporter2) == second.HeroInstanceId);

                Assert.Equal(second.HeroInstanceId, record.User.Decks[0].GetInstanceIdForSlot(DeckSlot.Supporter2));
                // Supporter1 is empty, because the third hero was taken out of the deck.
                Assert.True(string.IsNullOrEmpty(record.User.Decks[0].GetInstanceIdForSlot(DeckSlot.Supporter1)));
                Assert.Equal(record.User.Heroes[0].HeroInstanceId, record.User.Decks[0].GetInstanceIdForSlot(DeckSlot.Leader));
                Assert.False(h.TopPanel is HeroDeckTeamPanel);
                h.AssertNoExceptions();
            }
        }

        /// <summary>Where the server has the player's avatar (its session's position).</summary>
        private static float[] ServerPosition(GameHarness h)
        {
            // Reads the server's private Online table and locks its private Sync object, so the
            // session is read while no other code holding that lock can change it.
            var online = (IDictionary)typeof(Server).GetField("Online", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(h.Server);
            lock (typeof(Server).GetField("Sync", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(h.Server))
            {
                object session = online[h.Controller.UserInformation.UserID];
                // The position is cloned inside the lock, so the caller's copy does not change
                // after the lock is released.
                return (float[])((float[])session.GetType().GetField("Position").GetValue(session)).Clone();
            }
        }

        /// <summary>Types the text in the name's input, which tells the panel of the change.</summary>
        private static void Type(SelectNamePanel panel, UIInput input, string text)
        {
            input.value = text;
            // The panel's change handler is called by hand right after the value is set, as typing
            // would trigger it.
            panel.OnInputChange();
        }
    }
}
