/*
 * Drives town features the way a player does: summon slots, crystal and bank purchases, hero
 * sales, the log-in bonus, screen tutorials, the map, friends, inbox, leaderboard, guilds, chat
 * and options. Most tests call InTown, which logs in, lets a callback edit the user's server
 * record, marks the screen tutorials done and enters the town past the log-in bonus. A test then
 * clicks HUD buttons or calls prefab handlers, runs frames until the server's reply shows, and
 * checks the server record against the client and the labels. The shared helpers (Get, Drag,
 * ClickBoxButton, InTown, the Open methods) are internal static, so the other test classes import
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using Host;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Jobs 5, 10, 15, 17, 18, 22, 26, 27, 29, 30, 32, 33 and 35, driven in the town through the panels as the player drives them.
    /// </summary>
    [Collection("Game server port 5055")]
    public class PanelJobTests
    {
        [Fact]
        public void SummonCrystalInASlotGivesTheUserANewHero()
        {
            using (var h = new GameHarness())
            {
                // The other two slots unlocked, each summoning a crystal for an hour.
                UserRecord record = InTown(h, r =>
                {
                    // Only indices 1 and 2 get crystals. Slot 0 stays empty for the drag below.
                    r.User.SummonSlotsUnlocked = 3;
                    r.User.CrystalSummons[1] = new SerializableCrystalSummon { ItemId = 2, CompletionTimeStamp = DateTime.UtcNow.AddHours(1) };
                    r.User.CrystalSummons[2] = new SerializableCrystalSummon { ItemId = 3, CompletionTimeStamp = DateTime.UtcNow.AddHours(1) };
                });
                var panel = OpenSummonPanel(h);
                // The hero count is taken before summoning, to check that exactly one hero is
                // added.
                int heroes = record.User.Heroes.Count;
                // Get reads the panel's summonSlots list, whose index 0 is the empty slot.
                List<SummonSlot> slots = Get<List<SummonSlot>>(panel, "summonSlots");
                SummonSlot slot = slots[0];
                // Each slot shows the crystal it summons.
                h.RunUntil(() => Get<UILabel>(slots[1], "waitTimer").text != string.Empty && Get<UILabel>(slots[2], "waitTimer").text != string.Empty);
                for (int i = 1; i < 3; i++)
                {
                    // Each slot shows the seeded crystal id and the sprite Util picks for that
                    // item's definition.
                    Assert.Equal(record.User.CrystalSummons[i].ItemId, slots[i].CurrentCrystalId);
                    var sprite = Get<UISprite>(slots[i].CrystalSlot, "CrystalSprite");
                    Assert.Equal(Util.GetSpriteNameForItemDef(InventoryItemDefinitionController.Instance.FindById(slots[i].CurrentCrystalId)), sprite.spriteName);
                    Assert.True(sprite.gameObject.activeSelf);
                    // With under an hour left by the time it is drawn, each timer starts with 59
                    // and the short minutes unit.
                    Assert.StartsWith("59" + PriroRex.String("UI_MINUTES_COUNTER_SHORT"), Get<UILabel>(slots[i], "waitTimer").text);
                }

                // The tutorial crystal (item 1) summons at once.
                var crystal = panel.GetComponentsInChildren<SummonHeroesGridItem>().Single(x => x.ItemDef.Id == 1);
                // Dropping the crystal onto slot 0 raises the use-crystal confirmation, and
                // buttonOne accepts it.
                Drag(crystal.GetComponentInChildren<DragDropCrystal>(), slot.CrystalSlot.gameObject);
                Assert.Equal(PriroRex.String("UI_USE_SUMMON_CRYSTAL_TITLE"), MessageBox.current.Title);
                ClickBoxButton("buttonOne");
                h.RunUntil(() => slot.IsComplete);
                // The server's count of item 1 drops to 0 once the tutorial crystal is used.
                Assert.Equal(0, record.Inventory[1]);

                // The slot is complete, so its summon button opens the reveal.
                slot.OnSummonHeroButtonPressed();
                h.RunUntil(() => h.TopPanel is GachaPullVisualizerHUD);
                // The reveal names the hero summoned.
                HeroDefinition summoned = HeroDefinitionController.Instance.FindById(record.User.Heroes.Last().HeroDefinitionId);
                // Waits until the reveal names the hero that was appended last to the server
                // record.
                h.RunUntil(() => Get<UILabel>(h.TopPanel, "HeroName").text == Util.GetLocalizedName(summoned));

                Assert.Equal(heroes + 1, record.User.Heroes.Count);
                // The client's newest hero is the same instance as the server's.
                Assert.Equal(record.User.Heroes.Last().HeroInstanceId, h.Controller.UserInformation.Heroes.Last().HeroInstanceId);
                // ItemId 0 shows that slot 0 was emptied by the summon.
                Assert.Equal(0, record.User.CrystalSummons[0].ItemId);
                // A slot for each of the user's summons.
                Assert.DoesNotContain(h.Log, l => l.Contains("does NOT match up"));
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void CrystalWithTooLittlePremiumCurrencyFailsAndGrantsNothing()
        {
            using (var h = new GameHarness())
            {
                UserRecord record = InTown(h);
                // Premium is zeroed on the server record after the town is entered, so the
                // purchase below has nothing to spend.
                record.Premium = 0;
                // The hero count and the sum of all inventory counts are taken first and must not
                // change.
                int heroes = record.User.Heroes.Count, items = record.Inventory.Values.Sum();

                OpenSummonPanel(h).OnBuyMoreCrystalsButtonClicked(); // as the prefab wires the button
                var panel = Assert.IsType<PurchaseCrystalsPanel>(h.TopPanel);
                // Clicking the grid item whose crystalDef has Id 3 makes that crystal the
                // candidate, as the next assert checks.
                UICamera.Click(panel.GetComponentsInChildren<PurchaseCrystalsGridItem>().Single(x => Get<InventoryItemDefinition>(x, "crystalDef").Id == 3).gameObject);
                Assert.Equal(3, panel.CandidateCrystalId);
                panel.PurchaseCrystalWithPremiumCurrency();
                h.RunUntil(() => h.MessageText != null);

                Assert.Equal(PriroRex.String("UI_NOTENOUGHMONEY"), MessageBox.current.Title);
                Assert.Equal(PriroRex.String("UI_NOTENOUGHMONEYTOBUYPROMPT"), h.MessageText);
                // The refusal shows its box over the purchase panel, which stays on top.
                Assert.Same(panel, h.TopPanel);
                Assert.Equal(0, record.Premium);
                Assert.Equal(heroes, record.User.Heroes.Count);
                Assert.Equal(items, record.Inventory.Values.Sum());
                Assert.Equal(heroes, h.Controller.UserInformation.Heroes.Count);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void BankPurchaseIsUnpaidAndGrantsNoCurrency()
        {
            // Done before the harness starts, so handlers left by earlier tests' games cannot
            // answer this game's purchase events.
            ForgetBilling();
            using (var h = new GameHarness())
            {
                UserRecord record = InTown(h);
                long premium = record.Premium;
                var bank = OpenBank(h);
                // The bank lists the packs on offer.
                h.RunUntil(() => bank.GetComponentsInChildren<CurrencyPackPanel>().Any());
                // Single requires exactly one pack on offer. Its title is IAP definition 1's
                // display name, run through PriroRex.
                var pack = bank.GetComponentsInChildren<CurrencyPackPanel>().Single();
                Assert.Equal(PriroRex.String(IAPDefinitionController.Instance.FindById(1).DisplayName), Get<UILabel>(pack, "titleLabel").text);

                // Without a purchase made through Pay this ends in the IAP failure message.
                // Premium and RedeemedIaps stay as they were.
                pack.OnPurchaseButtonClicked();
                h.RunUntil(() => h.MessageText != null);

                Assert.Equal(PriroRex.String("UI_IAP_FAILED_MESSAGE"), h.MessageText);
                Assert.Equal(premium, record.Premium);
                Assert.Empty(record.RedeemedIaps);
                // Closing the box also leaves the bank, so after two frames BankPanel is no longer
                // on top.
                ClickBoxButton("buttonOne");
                h.Run(2);
                Assert.False(h.TopPanel is BankPanel);
                h.AssertNoExceptions();
            }
        }

        /// <summary>
        /// A paid purchase stays with the store until the game consumes it once the server has credited it; each time
        /// the bank asks the store afresh, the game has the server verify the purchases still there. One the server
        /// refused is credited, once, when it is verified after the server accepts receipts.
        /// </summary>
        [Fact]
        public void BankPurchaseTheServerRefusedIsCreditedOnceWhenVerifiedAfterItAcceptsReceipts()
        {
            // Cleared before the harness exists, so only this game's IAPManager reacts to the
            // purchase made by Pay.
            ForgetBilling();
            using (var h = new GameHarness())
            {
                UserRecord record = InTown(h);
                long premium = record.Premium;
                bool refused = false;
                // The flag is set by IAPManager's failure event, which is raised when the server
                // refuses the purchase.
                IAPManager.Instance.OnPurchaseProductFailure += () => refused = true;

                // Pay hands the game a completed store purchase. The server refuses it, so nothing
                // is credited and nothing is redeemed.
                Pay("token-1");
                h.RunUntil(() => refused);
                Assert.Equal(premium, record.Premium);
                Assert.Empty(record.RedeemedIaps);

                // From here on the server accepts receipts. Opening the bank makes the game ask
                // the store again and verify the purchase still held there.
                h.Server.AcceptsPurchaseReceipts = true;
                var bank = OpenBank(h);
                h.RunUntil(() => h.TopPanel is ItemsPurchasedPopup);

                // Credited once: premium rises by 100 and IAP 1 appears once. A second credit
                // would show 200 more and two entries.
                Assert.Equal(premium + 100, record.Premium);
                Assert.Equal(new[] { 1 }, record.RedeemedIaps);
                // After the credit the bank still lists its single pack.
                Assert.Single(bank.GetComponentsInChildren<CurrencyPackPanel>());
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void RushingASummonAndUnlockingASlotChargeThePricesShown()
        {
            using (var h = new GameHarness())
            {
                UserRecord record = InTown(h);
                var panel = OpenSummonPanel(h);
                List<SummonSlot> slots = Get<List<SummonSlot>>(panel, "summonSlots");
                long premium = record.Premium;

                // The price is parsed from the label the player sees, so the check below compares
                // the charge with what was shown.
                int unlockCost = int.Parse(Get<UILabel>(slots[1], "unlockCost").text);
                Assert.True(unlockCost > 0);
                // The slot opens, the wait ends and the balance shown follows the charge.
                slots[1].OnUnlockButtonPressed();
                // The wait ends when the slot reports itself unlocked.
                h.RunUntil(() => slots[1].IsUnlocked);
                // Closed during the unlock's flourish and opened again, the slot takes crystals.
                panel.OnBackButtonClicked();
                panel = OpenSummonPanel(h);
                // Waits for the spinner to close and the shown balance to equal the server's
                // premium.
                h.RunUntil(() => !h.Controller.UIManager.WaitSpinnerIsActive && h.Controller.PremiumCurrencyHelper.CurrentBalance == record.Premium);
                Assert.True(slots[1].CrystalSlot.DragDropEnabled);
                // Exactly the shown unlock price was charged. premium is then rebased for the rush
                // check.
                Assert.Equal(premium - unlockCost, record.Premium);
                premium = record.Premium;

                // A dull crystal (an hour's summon) in the first slot, finished now for the cost the speed-up dialog shows.
                var crystal = panel.GetComponentsInChildren<SummonHeroesGridItem>().First(x => x.ItemDef.Id == 2);
                // Crystal 2 dropped on slot 0 asks for confirmation, which buttonOne gives.
                Drag(crystal.GetComponentInChildren<DragDropCrystal>(), slots[0].CrystalSlot.gameObject);
                ClickBoxButton("buttonOne");
                // Waits until slot 0 holds crystal 2 and is still running, so there is a summon to
                // rush.
                h.RunUntil(() => slots[0].CurrentCrystalId == 2 && !slots[0].IsComplete);
                int heroes = record.User.Heroes.Count;
                // Index 0 opens the speed-up dialog for slot 0. The next wait lets its transition
                // end so the cost label is filled.
                panel.OnSpeedupButtonPressed(0);
                h.RunUntil(() => !Get<bool>(panel, "speedUpDialogTransitioning"));
                int rushCost = int.Parse(Get<UILabel>(panel, "finishNowCostLabel").text);
                Assert.True(rushCost > 0);
                // Finishing now completes the summon and opens the reveal.
                panel.OnFinishNowButtonPressed();
                h.RunUntil(() => h.TopPanel is GachaPullVisualizerHUD);

                // Exactly the shown rush cost was charged, and one hero was added.
                Assert.Equal(premium - rushCost, record.Premium);
                Assert.Equal(heroes + 1, record.User.Heroes.Count);

                // With too little premium the next slot stays locked and the player is sent to the bank.
                h.RunUntil(() => Get<UILabel>(h.TopPanel, "HeroName").text != string.Empty);
                ((GachaPullVisualizerHUD)h.TopPanel).OnContinueButtonClicked();
                // Zeroing the server's premium makes the unlock of slot 2 unaffordable.
                record.Premium = 0;
                slots[2].OnUnlockButtonPressed();
                // The bank opens instead of the slot, and the client still counts two unlocked
                // slots: 0 and 1.
                h.RunUntil(() => h.TopPanel is BankPanel && !h.Controller.UIManager.WaitSpinnerIsActive);
                Assert.Equal(2, h.Controller.UserInformation.SummonSlotsUnlocked);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void SellingTwoHeroesAtOnceRemovesThemAndPaysSoftCurrency()
        {
            using (var h = new GameHarness())
            {
                // Two heroes of definitions 2 and 1, added to the server record before the town
                // loads.
                SerializableHero[] spares = { new SerializableHero { HeroDefinitionId = 2 }, new SerializableHero { HeroDefinitionId = 1 } };
                UserRecord record = InTown(h, r => r.User.Heroes.AddRange(spares));
                // The soft currency is read before the sale to find the amount actually paid.
                int soft = record.User.SoftCurrencyAmount;

                UICamera.Click(h.Controller.UIManager.HUD.heroesButton);
                var panel = Assert.IsType<HeroDeckTeamPanel>(h.TopPanel);
                panel.OnChangeStateToSell();
                var tab = panel.GetComponentInChildren<SellHeroesTab>();
                // The tab's slots array. Spare i is dragged into slot i.
                var slots = Get<HeroDragDropContainer[]>(tab, "slots");
                for (int i = 0; i < spares.Length; i++)
                {
                    Drag(panel.GetComponentsInChildren<HeroDropItem>().Single(x => x.HeroInstanceId == spares[i].HeroInstanceId), slots[i].gameObject);
                }

                Assert.True(Get<UIButton>(tab, "sellButton").isEnabled);
                // The earnings text is captured before selling and compared with the real payout
                // afterwards.
                string shown = Get<UILabel>(tab, "earningsLabel").text;
                tab.OnSellHeroes();
                // Waits for the popup and for the client to have lost both heroes.
                h.RunUntil(() => h.TopPanel is ItemsPurchasedPopup && spares.All(x => h.Controller.UserInformation.GetHeroByInstanceId(x.HeroInstanceId) == null));

                Assert.All(spares, x => Assert.Null(record.User.GetHeroByInstanceId(x.HeroInstanceId)));
                // Paid what the tab showed.
                Assert.Equal(PriroRex.String("UI_SELLHEROFOR", PriroRex.Number(record.User.SoftCurrencyAmount - soft)), shown);
                Assert.Equal(record.User.SoftCurrencyAmount, h.Controller.UserInformation.SoftCurrencyAmount);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheDaysLogInBonusShowsOnEnteringTheTownAndContinueClosesIt()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                UserRecord record = h.Server.Store.ByKey["secret:" + h.Game.ClientSecret];
                // The count of item 2 before the town. The day's bonus adds one.
                int held = record.Inventory[2];
                // With the screen tutorials marked done, no tutorial popup comes before the bonus
                // panel.
                ScreenTutorialsDone();
                Operations.ExitDungeon();
                // Waits for the panel and for the client's count of item 2 to include the bonus.
                h.RunUntil(() => h.TopPanel is LogInBonusPanel && h.Controller.InventoryController.GetNumItems(2) == held + 1);

                var panel = (LogInBonusPanel)h.TopPanel;
                Assert.Equal(held + 1, record.Inventory[2]);
                Assert.Equal(PriroRex.String("UI_DayValue", PriroRex.Number(1)), Get<UILabel>(panel, "dailyCountLabel").text);
                Assert.Equal(PriroRex.String("UI_You_Got", PriroRex.String("UI_Name_Quantity", "Dull Fire Crystal", PriroRex.Number(1))), Get<UILabel>(panel, "receivedLabel").text);
                var days = Get<UIGrid>(panel, "dailyBonusList").GetComponentsInChildren<LogInBonusItem>(true);
                // Exactly one day in the list is lit, day 1.
                Assert.Single(days, x => Get<GameObject>(x, "onBackground").activeSelf);
                // The panel holds message boxes back until Continue releases them.
                Assert.True(MessageBox.StackPaused);

                panel.OnContinueButtonClicked();
                Assert.False(h.TopPanel is LogInBonusPanel);
                Assert.False(MessageBox.StackPaused);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void ANewPlayersFirstScreenTutorialLeadsToTheSummonPanelOnceTheLogInBonusCloses()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                // The screen tutorials are not marked done here, so closing the bonus starts
                // FreeSummonTutorial.
                Operations.ExitDungeon();
                h.RunUntil(() => h.TopPanel is LogInBonusPanel);
                ((LogInBonusPanel)h.TopPanel).OnContinueButtonClicked();

                var popup = Assert.IsType<TutorialFullscreenPopup>(h.TopPanel);
                Assert.Equal(PriroRex.String("FREESUMMONTUTORIAL_OPENSTORE"), popup.Text);
                Assert.IsType<FreeSummonTutorial>(TutorialManager.Instance.Current);
                HUD hud = h.Controller.UIManager.HUD;
                // During the tutorial the heroes button is disabled and the summon button stays
                // enabled.
                Assert.False(hud.heroesButton.GetComponent<UIButton>().isEnabled);
                Assert.True(hud.summonHeroesButton.GetComponent<UIButton>().isEnabled);

                // Closing the popup and clicking summon brings up the tutorial's next step, the
                // use-crystal text.
                UICamera.Click(Get<UIButton>(popup, "closeButton").gameObject);
                h.Run(2);
                UICamera.Click(hud.summonHeroesButton);
                h.RunUntil(() => h.TopPanel is TutorialFullscreenPopup);
                Assert.Equal(PriroRex.String("FREESUMMONTUTORIAL_USECRYSTAL"), ((TutorialFullscreenPopup)h.TopPanel).Text);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheEnterDungeonTutorialLeadsThroughTheMapIntoAStageAndReleasesTheMessageBoxes()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                // A player who has done the screen tutorials before this one.
                ScreenTutorialsDone();
                // Only this tutorial's key is removed, so EnterDungeonTutorial is the one that
                // runs.
                PlayerPrefs.DeleteKey(typeof(EnterDungeonTutorial).Name + "Completed");
                bool entered = false;
                h.Game.ServerEvents.WorldEntered += first => entered = true;
                Operations.ExitDungeon();
                h.RunUntil(() => h.TopPanel is LogInBonusPanel);
                ((LogInBonusPanel)h.TopPanel).OnContinueButtonClicked();

                var popup = Assert.IsType<TutorialFullscreenPopup>(h.TopPanel);
                Assert.Equal(PriroRex.String("DUNGEONTUTORIAL_HITPLAY"), popup.Text);
                Assert.True(MessageBox.StackPaused);
                UICamera.Click(Get<UIButton>(popup, "closeButton").gameObject);
                h.Run(2);
                // Reset after the town entry, so the flag now catches only the dungeon entry.
                entered = false;
                int completed = 0;
                // Keeps the id of the achievement the server reports completed.
                h.Game.ServerEvents.AchievementComplete += (id, stage) => completed = id;
                UICamera.Click(h.Controller.UIManager.HUD.playButton);
                // The HUD's Play opens the map at once.
                var map = Assert.IsType<MapPanel>(h.TopPanel);
                // The tutorial's arrow points at the first stage once the map is laid out: the map opens on the easy
                // stages, the first one open.
                h.RunUntil(() => map.Tutorial.stageButton != null && map.Tutorial.stageButton.GetComponentInChildren<TutorialArrow>() != null);
                // The node whose icon the tutorial's arrow points at.
                MapNode first = map.GetComponentsInChildren<MapNode>().Single(x => x.iconButton == map.Tutorial.stageButton);
                // The id of the first Easy block in the server's event data.
                int block = h.Server.Data.Event.BlockDefinitions.First(x => x.BlockDifficulty == EventDifficulty.Easy).BlockId;
                Assert.Equal(block, first.blockId);
                Assert.Equal(ClientConstants.EventNodeState.Unlocked, first.state);
                // Clicking the node shows its selected panel. The wait ends when it is visible and
                // active.
                first.OnNodeClicked();
                var panel = map.GetComponentsInChildren<MapNodeSelectedPanel>(true).Single();
                h.RunUntil(() => panel.Visible && panel.gameObject.activeInHierarchy);
                panel.PlayButtonClicked();
                // The stage's Play leads into the dungeon. The flag marks its world being entered.
                h.RunUntil(() => entered);

                Assert.Equal(h.Server.Data.DungeonScene, h.Levels.Last());
                Assert.Equal(block, h.Game.WorldData.BlockId);
                // The tutorial has ended, so none is current.
                Assert.Null(TutorialManager.Instance.Current);
                // Entering the event's stage completes the event's quest that counts it, told once in the stage.
                h.RunUntil(() => completed != 0);
                // The id must be the one achievement of type Event.
                Assert.Equal(h.Server.Data.Achievements.Single(x => x.Type == AchievementType.Event).Id, completed);
                Assert.False(MessageBox.StackPaused);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheFriendsPanelAsksASignedOutPlayerToSignInAndARefusedSignInLeavesItSo()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                UICamera.Click(h.Controller.UIManager.HUD.friendsButton);
                var panel = Assert.IsType<SocialFriendsPanel>(h.TopPanel);
                var signIn = Get<GameObject>(panel, "facebookLoggedOutGroup");
                Assert.True(signIn.activeSelf);
                // The sub-header is empty while the player is signed out.
                Assert.Equal(string.Empty, Get<UILabel>(panel, "subHeader").text);

                panel.LogIntoFacebookClicked();
                // Thirty frames let the sign-in attempt end. Afterwards the panel is unchanged and
                // the server keeps no FacebookId.
                h.Run(30);

                Assert.True(signIn.activeSelf);
                Assert.Same(panel, h.TopPanel);
                Assert.Null(h.MessageText);
                Assert.Null(h.Server.Store.ByKey["secret:" + h.Game.ClientSecret].FacebookId);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void InboxListsAServerMessageAndCollectingGrantsItsItem()
        {
            using (var h = new GameHarness())
            {
                // A system message carrying a reward, keyed by its id "gift-1".
                var message = new SerializableInboxMessage { id = "gift-1", type = InboxMessageTypeEnum.SystemMessageWithReward, header = "Gift", body = "Gift" };
                // The payload is three of item 2, as the later counts confirm.
                message.payload.Add(new ItemPayload(2, 3));
                // The message is put in the server's inbox before the town loads.
                UserRecord record = InTown(h, r => r.Inbox.Add(message));
                int held = record.Inventory[2];

                UICamera.Click(h.Controller.UIManager.HUD.inboxButton);
                var inbox = Assert.IsType<InboxPanel>(h.TopPanel);
                h.RunUntil(() => inbox.GetComponentsInChildren<InboxMessagePanel>().Any());
                var row = inbox.GetComponentsInChildren<InboxMessagePanel>().Single();
                Assert.Equal("gift-1", row.messageID);
                Assert.True(row.acceptButton.gameObject.activeInHierarchy);

                row.OnAcceptButtonClicked();
                // First the popup shows and the server's inbox empties. Then the client's
                // inventory catches up in a second wait.
                h.RunUntil(() => h.TopPanel is ItemsPurchasedPopup && record.Inbox.Count == 0);
                h.RunUntil(() => h.Controller.InventoryController.GetNumItems(2) == held + 3);

                Assert.Equal(held + 3, record.Inventory[2]);
                // The collected message's row is gone from the panel.
                Assert.Empty(inbox.GetComponentsInChildren<InboxMessagePanel>());
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void LeaderboardListsThePlayersByRank()
        {
            using (var h = new GameHarness())
            {
                InTown(h, r =>
                {
                    r.User.UserName = "Me";
                    // GetOrCreate adds another user to the same store. Its 50 event points put it
                    // first.
                    UserRecord rival = h.Server.Store.GetOrCreate("rival", h.Server.Data);
                    rival.User.UserName = "Rival";
                    rival.User.EventPoints = 50;
                    // Twenty more players without points make a second page.
                    Enumerable.Range(0, 20).ToList().ForEach(i => h.Server.Store.GetOrCreate("p" + i, h.Server.Data).User.UserName = "P" + i.ToString("D2"));
                });
                // The event's help leads to the leaderboard.
                OpenEventHelp(h).OnLeaderboardsClicked(); // as the prefab wires the button
                var panel = Assert.IsType<LeaderboardPanel>(h.TopPanel);
                // The first page holds 20 of the 22 players: Me, Rival and the twenty others.
                h.RunUntil(() => panel.GetComponentsInChildren<LeaderboardPlayerListItem>().Length == 20);

                // Sorting by the rank text reads ranks 1 and 2 whatever the order of the rows.
                var rows = panel.GetComponentsInChildren<LeaderboardPlayerListItem>().OrderBy(x => int.Parse(x.playerRankLabel.text)).ToList();
                Assert.Equal(new[] { "1", "2" }, rows.Take(2).Select(x => x.playerRankLabel.text));
                Assert.Equal(new[] { "Rival", "Me" }, rows.Take(2).Select(x => x.playerNameLabel.text));
                // Me's row, second, starts checked as the player's own.
                Assert.True(rows[1].GetComponent<UIToggle>().startsChecked);
                Assert.Equal(PriroRex.String("UI_RANKS_NUM_THROUGH_NUM", "1", "20"), Get<UILabel>(panel, "ranksDisplayedLabel").text);

                Assert.True(Get<UIButton>(panel, "pageDownBtn").isEnabled);
                panel.OnPageDownButtonClicked(); // as the prefab wires the button
                // 22 players at 20 a page leave 2 rows on the second page: ranks 21 and 22.
                h.RunUntil(() => panel.GetComponentsInChildren<LeaderboardPlayerListItem>().Length == 2);
                Assert.Equal(PriroRex.String("UI_RANKS_NUM_THROUGH_NUM", "21", "22"), Get<UILabel>(panel, "ranksDisplayedLabel").text);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void WithNoGuildTheGuildButtonFindsGuildsAndAUsedNameIsRefusedBeforeANewGuildOpens()
        {
            using (var h = new GameHarness())
            {
                // Seeds the guild "Knights", run by another user. The test user's record has no
                // GuildId.
                UserRecord record = InTown(h, r => NewGuild(h.Server.Store, "Knights", h.Server.Store.GetOrCreate("knight", h.Server.Data)));
                // With no guild, the HUD's guild button opens the search.
                UICamera.Click(h.Controller.UIManager.HUD.guildButton);
                var search = Assert.IsType<SearchGuildsPanel>(h.TopPanel);
                Assert.True(search.AllowCreateGuild);
                h.RunUntil(() => search.GetComponentsInChildren<GuildListItem>().Any());
                Assert.Equal("Knights", search.GetComponentsInChildren<GuildListItem>().Single().GuildData.Name);

                search.OnNewGuildButtonClicked();
                var create = (CreateGuildPanel)h.TopPanel;
                // The name differs from "Knights" only in case, yet it is refused as taken, and
                // the user still has no guild.
                Get<UIInput>(create, "nameInput").value = "knights";
                create.OnCreateGuildButtonClicked();
                h.RunUntil(() => h.MessageText != null);
                Assert.EndsWith(PriroRex.String("CREATEGUILD_GUILD_NAME_EXISTS"), h.MessageText);
                Assert.Null(record.GuildId);
                ClickBoxButton("buttonOne");

                bool received = false;
                // Set when the client receives guild data, which ends the wait after the creation.
                h.Game.ServerEvents.GuildReceived += (guild, members, outstanding) => received = true;
                Get<UIInput>(create, "nameInput").value = "Dragons";
                create.OnCreateGuildButtonClicked();
                h.RunUntil(() => received);

                Assert.Equal("Dragons", Get<UILabel>(h.TopPanel, "guildNameLabel").text);
                // The creator is the new guild's Admin. The count shows Knights and Dragons.
                Assert.Equal(Photon.MmoDemo.Common.Guild.MemberStatus.Admin, h.Server.Store.Guilds[record.GuildId].Members[record.User.UserID]);
                Assert.Equal(2, h.Server.Store.Guilds.Count);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void GuildChatLineSentComesBackInTheWindow()
        {
            using (var h = new GameHarness())
            {
                GuildRecord guild = null;
                // Makes the test user the admin of Knights before the town loads, so chat goes to
                // that guild.
                InTown(h, r => guild = NewGuild(h.Server.Store, "Knights", r));
                // The town's HUD holds the chat window.
                var chat = h.Controller.UIManager.HUD.GetComponentInChildren<ChatMessageWindow>();
                Get<UIInput>(chat, "chatInput").value = "hello guild";
                chat.OnInputSubmit();
                var table = Get<UITable>(chat, "scrollTable");
                // The shown line has something before the text, so the check looks for a label
                // ending in a space and the text.
                h.RunUntil(() => table.GetComponentsInChildren<UILabel>().Any(x => x.text.EndsWith(" hello guild", StringComparison.Ordinal)));

                // The server's guild holds exactly one chat line, and it contains the text.
                Assert.Single(guild.Chat);
                Assert.Contains("hello guild", guild.Chat[0]);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void OptionsSavesTheSoundSettingToPlayerPrefs()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                var options = OpenOptions(h);
                var sound = Get<UIToggle>(options, "soundToggle");
                // Sound is on by default.
                Assert.True(sound.value);

                UICamera.Click(sound.gameObject);
                // Toggling the sound off and closing saves it. The default of 1 passed to GetInt
                // makes a missing key fail the check.
                options.gameObject.SendMessage("OnCloseButtonPressed");

                Assert.False(h.TopPanel is OptionsPanel);
                Assert.Equal(0, PlayerPrefs.GetInt("soundToggle", 1));
                // SFX volume follows the setting down to 0.
                Assert.Equal(0f, AudioController.Instance.SFXVolume);

                // The event's notification (on by default) is set for the event's end on a pause, the map never opened.
                var notifications = h.Controller.GetComponent<LocalNotificationController>();
                // Each poll pauses the application, then reads the controller's private
                // notifications list for one with id "event" more than six days ahead.
                h.RunUntil(() =>
                {
                    notifications.OnApplicationPause(true);
                    return Get<IList>(notifications, "notifications").Cast<object>().Any(x => Get<string>(x, "id") == "event" && Get<DateTime>(x, "timestamp") > DateTime.UtcNow.AddDays(6));
                });
                h.AssertNoExceptions();
            }
        }

        /// <summary>
        /// Logs in (the tutorial dungeon), lets prepare change the user's record on the server, then leaves the dungeon
        /// for the town (the screen tutorials done), where the new avatar has started and the day's log-in bonus is closed.
        /// </summary>
        internal static UserRecord InTown(GameHarness h, Action<UserRecord> prepare = null)
        {
            // EnterWorld logs in. The record is found under the client's secret.
            h.EnterWorld();
            UserRecord record = h.Server.Store.ByKey["secret:" + h.Game.ClientSecret];
            if (prepare != null)
            {
                prepare(record);
            }

            // Registered after login, so only the town's world entry sets the flag.
            bool entered = false;
            h.Game.ServerEvents.WorldEntered += first => entered = true;
            // Marking the screen tutorials done keeps tutorial popups away from the bonus panel.
            ScreenTutorialsDone();
            Operations.ExitDungeon();
            // Waits for the town world, a started avatar and the log-in bonus on top.
            h.RunUntil(() => entered && h.Game.WorldData.Type == WorldType.Town && h.Controller.PlayerComponent.PlayerState != null && h.TopPanel is LogInBonusPanel);
            // The day's log-in bonus shows on entering the town; the player goes on.
            ((LogInBonusPanel)h.TopPanel).OnContinueButtonClicked();
            return record;
        }

        /// <summary>A player who has done the screen tutorials on this device, which TutorialManager reports to the server.</summary>
        internal static void ScreenTutorialsDone()
        {
            // Marks every subclass of Tutorial in its assembly with the key its name plus
            // "Completed", set to 1.
            foreach (Type tutorial in typeof(Tutorial).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Tutorial))))
            {
                PlayerPrefs.SetInt(tutorial.Name + "Completed", 1);
            }
        }

        internal static GuildRecord NewGuild(Store store, string name, UserRecord member)
        {
            // The guild's id is its name plus "-id". Store, record and membership are written
            // directly, without going through the client.
            var guild = new GuildRecord { Info = new SerializableGuild { Id = name + "-id", Name = name, Description = name, Privacy = Photon.MmoDemo.Common.Guild.Privacy.Public } };
            guild.Members[member.User.UserID] = Photon.MmoDemo.Common.Guild.MemberStatus.Admin;
            // The member is recorded as Admin on both sides: in the guild's Members and in the
            // user's GuildId.
            member.GuildId = guild.Info.Id;
            store.Guilds[guild.Info.Id] = guild;
            return guild;
        }

        /// <summary>
        /// The billing stand-in's events and purchases are static: forget the earlier games' IAPManagers (which would
        /// verify a purchase again) and purchases.
        /// </summary>
        private static void ForgetBilling()
        {
            // Nulls every static delegate field of GoogleIABManager, dropping handlers left by
            // earlier games.
            foreach (FieldInfo f in typeof(GoogleIABManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                f.SetValue(null, null);
            }

            ((IList)typeof(GoogleIAB).GetField("owned", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }

        /// <summary>The test's own purchase of the pack with Google's product id "premium_small".</summary>
        private static void Pay(string token)
        {
            // The token doubles as the order id in originalJson, and the signature is fixed.
            GoogleIABManager.SimulatePurchaseSucceeded(new GooglePurchase { productId = "premium_small", purchaseToken = token, originalJson = "{\"orderId\":\"" + token + "\"}", signature = "signed" });
        }

        /// <summary>The summon panel, opened by the HUD's button.</summary>
        internal static SummonHeroesPanel OpenSummonPanel(GameHarness h)
        {
            UICamera.Click(h.Controller.UIManager.HUD.summonHeroesButton);
            return Assert.IsType<SummonHeroesPanel>(h.TopPanel);
        }

        /// <summary>The bank, opened by the summon panel's bank button.</summary>
        private static BankPanel OpenBank(GameHarness h)
        {
            // SendMessage calls OnBankButtonClicked by name on the summon panel.
            OpenSummonPanel(h).gameObject.SendMessage("OnBankButtonClicked"); // as the prefab wires the button
            return Assert.IsType<BankPanel>(h.TopPanel);
        }

        /// <summary>The event's help, opened from the event information the HUD's button shows.</summary>
        internal static EventInfoHelpPanel OpenEventHelp(GameHarness h)
        {
            UICamera.Click(h.Controller.UIManager.HUD.eventInfoButton);
            // The help button of the event info panel opens the help on top.
            Assert.IsType<EventSpecificInfoPanel>(h.TopPanel).OnHelpButtonClicked(); // as the prefab wires the button
            return Assert.IsType<EventInfoHelpPanel>(h.TopPanel);
        }

        /// <summary>The options, opened by the settings button of the game menu the HUD's home button shows.</summary>
        internal static OptionsPanel OpenOptions(GameHarness h)
        {
            // The home button shows the game menu. Two frames let its buttons fill their labels.
            UICamera.Click(Get<GameObject>(h.Controller.UIManager.HUD, "homeButton"));
            var menu = Assert.IsType<GameMenuPanel>(h.TopPanel);
            h.Run(2);
            // Picks the menu button whose label is the settings text. Single fails if there is
            // none or more than one.
            UICamera.Click(Get<List<UIButton>>(menu, "buttons").Single(x => x.GetComponentInChildren<UILabel>().text == PriroRex.String("UI_Settings")).gameObject);
            var options = Assert.IsType<OptionsPanel>(h.TopPanel);
            h.Run(2);
            return options;
        }

        internal static void ClickBoxButton(string button)
        {
            // Clicks a button of the box showing now, found by its field name.
            UICamera.Click(Get<UIButton>(MessageBox.current, button).gameObject);
        }

        /// <summary>What a drag of the item onto the object sends: OnDragStart, then OnDragEnd over the object.</summary>
        internal static void Drag(Component item, GameObject onto)
        {
            // A current touch with id -1 is set first, so the drag handlers have a touch to read.
            UICamera.currentTouchID = -1;
            UICamera.currentTouch = UICamera.GetTouch(-1);
            UICamera.Notify(item.gameObject, "OnDragStart", null);
            // hoveredObject is set between the two notifications, so OnDragEnd sees the target
            // under the pointer.
            UICamera.hoveredObject = onto;
            UICamera.Notify(item.gameObject, "OnDragEnd", null);
        }

        internal static T Get<T>(object target, string field)
        {
            // Delegates to Layout.Get, which reads the named member of target so tests can reach
            // panel fields by name.
            return Layout.Get<T>(target, field);
        }
    }
}
