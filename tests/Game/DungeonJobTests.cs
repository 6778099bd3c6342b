using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using Photon.MmoDemo.Common;
using UnityEngine;
using Xunit;
using static Tests.Jobs.PanelJobTests;

namespace Tests.Jobs
{
    /// <summary>
    /// Jobs 7, 8, 11, 12 and 13 in the dungeons and the town the server stand-in plays: the tutorial dungeon through to
    /// the town, fighting, an NPC's dialogue, dying and reviving, finishing a stage, the party; driven as the player
    /// drives them (joystick, action and ability buttons, the panels' buttons).
    /// </summary>
    [Collection("Game server port 5055")]
    public class DungeonJobTests
    {
        [Fact]
        public void ANewPlayerPlaysTheTutorialDungeonThroughToTheTown()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                var tutorial = UnityEngine.Object.FindObjectOfType(typeof(TutorialDungeonManager_V2));
                var popup = Get<PopupDialogueBox>(tutorial, "popupDialogueBox");
                Func<string> phase = () => Get<object>(tutorial, "currentPhase").ToString();

                // The gift: the intro's button, the drawn hero's fanfare, the popup's button, then back to the game.
                h.RunUntil(() => { popup.OnButtonPress(); return phase() == "GachaPull"; });
                h.RunUntil(() => phase() == "PostGachaPopup");
                h.RunUntil(() => { popup.OnButtonPress(); return phase() != "PostGachaPopup"; });
                Assert.IsType<GachaPullVisualizerHUD>(h.TopPanel).OnContinueButtonClicked();
                h.RunUntil(() => phase() == "Movement");

                // Along the path: the goal's trigger, then the enemies, fought with the action button.
                Walk(h, 5.5f);
                Assert.Equal("Goal", phase());
                Walk(h, 8f);
                h.RunUntil(() => { Fight(h); return Living(h, "NPC_ENEMY").Length == 0; }, 60);
                Assert.Contains(phase(), new[] { "PostCombat", "None" });

                // The throwable's and the chest's triggers; the chest is opened with the action button.
                Walk(h, 14f);
                Assert.Equal("Throwable", phase());
                // The rock is picked up with a tap, then thrown ahead with the action button.
                Player player = h.Controller.PlayerComponent;
                player.PlayerState.OnActorClicked(Living(h, "NPC_THROWABLE").Single());
                h.RunUntil(() => player.IsCarryingItem());
                Assert.Equal("ThrowablePickedUp", phase());
                player.OnActionButtonPressed();
                h.RunUntil(() => !player.IsCarryingItem());
                Walk(h, 18.5f);
                Assert.Equal("Chest", phase());
                h.RunUntil(() => { Fight(h); return !Get<bool>(tutorial, "canDoChestPhase"); });

                // The final stretch: the spire is destroyed, and the dungeon is complete.
                Walk(h, 25.5f);
                Assert.Equal("DestroySpire", phase());
                Walk(h, 27f);
                h.RunUntil(() => { Fight(h); return h.TopPanel is DungeonCompletionPanel; }, 60);
                Assert.Equal("Finish", phase());

                // The summary counts the run's points (the deck power its enemies were made with) and the rank; the event runs.
                var completion = (DungeonCompletionPanel)h.TopPanel;
                var counters = new[] { "tickerEventPointsNew", "tickerEventRank" }.Select(x => Get<LabelTicker>(completion, x)).ToArray();
                h.RunUntil(() => counters.All(x => !x.InProgress));
                Assert.Equal(PriroRex.Number(h.Server.Data.Rpg.StartingDungeonDeckPower), counters[0].Text);
                Assert.NotEqual("-", counters[1].Text);
                Assert.NotEqual(PriroRex.String("UI_EVENT_ENDED"), Get<UILabel>(Get<LabelPopper>(completion, "popperEventEnded"), "label").text);

                // The summary's exit (a first press skips its animations), the first tier's rewards, the name, then the town.
                h.RunUntil(() => { completion.OnExitButtonClicked(); return h.TopPanel is DungeonCompleteRewardsPanel; });
                ((DungeonCompleteRewardsPanel)h.TopPanel).ContinueClicked();
                h.RunUntil(() => h.TopPanel is SelectNamePanel);
                var name = (SelectNamePanel)h.TopPanel;
                Get<UIInput>(name, "nameInput").value = "Newcomer";
                name.OnInputChange();
                bool entered = false;
                h.Game.ServerEvents.WorldEntered += first => entered = true;
                name.OnOkClicked();
                h.RunUntil(() => entered);

                Assert.Equal(h.Server.Data.TownScene, h.Levels.Last());
                Assert.Equal(WorldType.Town, h.Game.WorldData.Type);
                Assert.Equal("Newcomer", h.Controller.UserInformation.UserName);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void AttacksAndASpellKillAnEnemy()
        {
            using (var h = new GameHarness())
            {
                // The leader trained to level 3 and evolved once: its card's attack is 18 (10 untrained).
                InStage(h, r => { r.Leader.HeroExperience = 200; r.Leader.HeroEvolution = 1; });
                int cast = 0;
                var refused = new List<ReturnCode>();
                h.Game.ServerEvents.SpellCast += args => cast = args.caster.IsMine ? args.spellId : cast;
                h.Game.ServerEvents.UserError += (message, code) => refused.Add(code);
                // The HUD's first ability button holds the hero's spell; a short press casts it on the target.
                var button = h.Controller.UIManager.HUD.abilityBar.GetComponentsInChildren<MonoBehaviour>().Single(x => x.GetType().Name == "NGAbilityButton" && x.gameObject.name.StartsWith("[1]", StringComparison.Ordinal));
                Action castSpell = () => { button.gameObject.SendMessage("OnPress"); button.gameObject.SendMessage("OnRelease"); };

                // From the entrance the enemy is beyond the weapon's reach and the spell's range: no harm, the spell refused.
                Actor far = null;
                h.RunUntil(() => (far = h.Controller.PlayerComponent.PlayerTarget.GetTargetActor()) != null);
                h.Controller.PlayerComponent.OnActionButtonPressed();
                castSpell();
                h.RunUntil(() => refused.Count > 0 || cast != 0);
                Assert.Equal(new[] { ReturnCode.ErrorInvalidTargetPosition }, refused);
                Assert.Equal(far.Item.MaxHealth.Value, far.Item.Health.Value);

                Walk(h, 8f);
                Actor enemy = null;
                h.RunUntil(() => { Fight(h); enemy = h.Controller.PlayerComponent.PlayerTarget.GetTargetActor(); return enemy != null && enemy.Item.Health.Value < enemy.Item.MaxHealth.Value; });
                Assert.Equal(18, enemy.Item.MaxHealth.Value - enemy.Item.Health.Value);

                castSpell();
                h.RunUntil(() => cast != 0);
                h.RunUntil(() => { Fight(h); return enemy.HasDied; }, 30);

                Assert.Equal(h.Server.Data.Heroes[0].Spells[0], cast);
                Assert.Equal(0, enemy.Item.Health.Value);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TappingTheTownNpcShowsItsDialogue()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                Actor npc = null;
                h.RunUntil(() => (npc = Living(h, "NPC_TOWNSPERSON").FirstOrDefault()) != null);

                h.Controller.PlayerComponent.PlayerState.OnActorClicked(npc);
                h.RunUntil(() => h.TopPanel is DialogueInteractionPanel);

                var dialogue = (DialogueInteractionPanel)h.TopPanel;
                Assert.Equal("Welcome to town! The event's stages wait for you on the map.", Get<UILabel>(dialogue, "dialogueText").text);
                Assert.Equal(PriroRex.String("NPC_TOWNSPERSON"), Get<UILabel>(dialogue, "title").text);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void ADeadPlayerIsRevivedOnlyOnceTheRevivePackIsPaid()
        {
            using (var h = new GameHarness())
            {
                UserRecord record = InStage(h);
                long premium = record.Premium;

                // One blow turns an enemy on the player, who then stands and takes its hits until dying.
                Walk(h, 8f);
                Actor enemy = null;
                h.RunUntil(() => { Fight(h); enemy = h.Controller.PlayerComponent.PlayerTarget.GetTargetActor(); return enemy != null && enemy.Item.Health.Value < enemy.Item.MaxHealth.Value; });
                h.RunUntil(() => h.TopPanel is DeathPanel, 30);
                Player player = h.Controller.PlayerComponent;
                Assert.True(player.HasDied);

                ((DeathPanel)h.TopPanel).OnRestartButtonPressed();
                h.RunUntil(() => !player.HasDied && !(h.TopPanel is DeathPanel));

                Assert.Equal(premium - h.Server.Data.Packs.Single(x => x.Name == "RevivePlayer").PremiumCurrencyCost, record.Premium);
                Assert.True(player.PlayerInput.enabled);
                Assert.Equal(h.Game.Avatar.MaxHealth.Value, h.Game.Avatar.Health.Value);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void FinishingAStageShowsTheCompletionPanelAndCreditsItsRewards()
        {
            using (var h = new GameHarness())
            {
                UserRecord record = InStage(h);
                int points = record.User.EventPoints, items = record.Inventory.ContainsKey(2) ? record.Inventory[2] : 0;
                Walk(h, 8f);
                h.RunUntil(() => { Fight(h); return h.TopPanel is DungeonCompletionPanel; }, 90);

                EventBlockDefinition block = h.Server.Data.Event.BlockDefinitions.First(x => x.BlockDifficulty == EventDifficulty.Easy);
                Assert.Equal(points + block.ExpectedDeckPower, record.User.EventPoints);
                Assert.Equal(items + 1, record.Inventory[2]);
                var completion = (DungeonCompletionPanel)h.TopPanel;
                // The counters tick to the points of the run, the new total and the rank.
                var counters = new[] { "tickerEventPointsNew", "tickerEventPointsTotal", "tickerEventRank" }.Select(x => Get<LabelTicker>(completion, x)).ToArray();
                h.RunUntil(() => counters.All(x => !x.InProgress));
                Assert.Equal(new[] { block.ExpectedDeckPower, record.User.EventPoints, 1 }.Select(x => PriroRex.Number(x)), counters.Select(x => x.Text));
                h.RunUntil(() => { completion.OnExitButtonClicked(); return h.TopPanel is DungeonCompleteRewardsPanel; });
                // The stage's video records from entering it until the panel fades out; back in town, the map opens the
                // stage's next run.
                Assert.True(Get<bool>(h.Controller, "recording"));
                bool entered = false;
                h.Game.ServerEvents.WorldEntered += first => entered = true;
                ((DungeonCompleteRewardsPanel)h.TopPanel).ContinueClicked();
                h.RunUntil(() => entered && h.Game.WorldData.Type == WorldType.Town);
                Assert.False(Get<bool>(h.Controller, "recording"));
                UICamera.Click(h.Controller.UIManager.HUD.playButton);
                var map = Assert.IsType<MapPanel>(h.TopPanel);
                h.RunUntil(() => map.GetComponentsInChildren<MapNode>().Any());
                var nodes = map.GetComponentsInChildren<MapNode>();
                Assert.Equal(new[] { ClientConstants.EventNodeState.Completed, ClientConstants.EventNodeState.Unlocked }, nodes.Take(2).Select(x => x.state));
                h.AssertNoExceptions();
            }
        }

        /// <summary>From the town, enters the event's first easy stage with the debug console, as a tester would.</summary>
        internal static UserRecord InStage(GameHarness h, Action<UserRecord> prepare = null)
        {
            UserRecord record = InTown(h, prepare);
            bool entered = false;
            h.Game.ServerEvents.WorldEntered += first => entered = true;
            int block = h.Server.Data.Event.BlockDefinitions.First(x => x.BlockDifficulty == EventDifficulty.Easy).BlockId;
            Assert.True(DebugConsole.Instance.RunCommand("enterEventBlock " + (int)EventDifficulty.Easy + " " + block));
            h.RunUntil(() => entered && h.Controller.PlayerComponent != null && h.Controller.PlayerComponent.PlayerState != null);
            return record;
        }

        /// <summary>Walks the avatar with the joystick along the path (+z) to z.</summary>
        private static void Walk(GameHarness h, float z)
        {
            var input = h.Controller.PlayerComponent.GetComponent<PlayerInput>();
            input.OnInputJoystickMoveBegan(Vector3.forward);
            h.RunUntil(() => { input.OnInputJoystickMoveUpdate(Vector3.forward); return h.Controller.PlayerComponent.transform.position.z >= z; });
            input.OnInputJoystickMoveEnded();
            h.Run(2);
        }

        /// <summary>
        /// Now and then taps the enemy targeted (the avatar closes to its weapon's reach) and presses the action button
        /// (attack the target, or use a friendly one in reach).
        /// </summary>
        private static void Fight(GameHarness h)
        {
            if (Time.frameCount % 10 == 0)
            {
                Player player = h.Controller.PlayerComponent;
                Actor target = player.PlayerTarget.GetTargetActor();
                if (target != null && !target.Item.Friendly)
                {
                    player.PlayerState.OnActorClicked(target);
                }

                player.OnActionButtonPressed();
            }
        }

        /// <summary>The living actors named so.</summary>
        internal static Actor[] Living(GameHarness h, string name)
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().Where(x => x.Item.Text.HasBeenSet && x.Item.Text.Value == name && !x.HasDied).ToArray();
        }
    }
}
