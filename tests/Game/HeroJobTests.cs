/*
 * Drives the town's hero panel from end to end. Each test boots a GameHarness and seeds the user's
 * server record through OpenHeroPanel's prepare callback, which runs before the tutorial dungeon
 * is left. It then works the panel's tabs by dragging cards and clicking buttons, and runs frames
 * until the server's reply shows up in the client. Assertions compare three views of one fact: the
 * server record (or the seeded hero object itself), the client's UserInformation, and label text
 * built with PriroRex. InTown, Get, Drag and ClickBoxButton come from PanelJobTests through the
 * static using.
 */
using System.Linq;
using GameServerStandIn;
using Host;
using Photon.MmoDemo.Common;
using UnityEngine;
using Xunit;
using static Tests.Jobs.PanelJobTests;

namespace Tests.Jobs
{
    /// <summary>Jobs 20, 21, 23 and 24: train, evolve and buy hero slots in the town's hero panel; hero and skill details.</summary>
    [Collection("Game server port 5055")]
    public class HeroJobTests
    {
        [Fact]
        public void TrainingAHeroLevelsItUpOnTheServerAndInThePanel()
        {
            using (var h = new GameHarness())
            {
                // The hero object is added to the server record's list itself. After training, the
                // assert can therefore read HeroExperience straight from it. HeroInstanceId is
                // what both the panel's card and the client's lookup find it by.
                var hero = new SerializableHero { HeroDefinitionId = 2 };
                // prepare runs after login but before the town is entered, so the added hero is
                // part of the user the town loads.
                HeroDeckTeamPanel panel = OpenHeroPanel(h, r => r.User.Heroes.Add(hero));
                panel.OnChangeStateToTrain();
                var tab = panel.GetComponentInChildren<TrainHeroesTab>();
                var level = Get<UILabel>(tab, "levelLabel");
                // Dropping the card into the training slot fills the level label before any
                // request is sent. A fresh hero reads level 1 of 20.
                Drag(Card(panel, hero), tab.heroSlot.gameObject);
                Assert.Equal(PriroRex.String("UI_LEVEL_LONG", PriroRex.Number(1), PriroRex.Number(20)), level.text);
                Assert.True(tab.trainButton.isEnabled);

                // The click sends the training request. The wait ends only when the client's own
                // copy of the hero gains experience, which shows that the reply was applied.
                UICamera.Click(tab.trainButton.gameObject);
                h.RunUntil(() => h.Controller.UserInformation.GetHeroByInstanceId(hero.HeroInstanceId).HeroExperience > 0);

                // One training gives exactly ExperiencePerLevelUp from the server's data. The next
                // asserts show the client agrees and that the label moved to level 2 of 20.
                Assert.Equal(h.Server.Data.ExperiencePerLevelUp, hero.HeroExperience);
                Assert.Equal(hero.HeroExperience, h.Controller.UserInformation.GetHeroByInstanceId(hero.HeroInstanceId).HeroExperience);
                Assert.Equal(PriroRex.String("UI_LEVEL_LONG", PriroRex.Number(2), PriroRex.Number(20)), level.text);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void EvolvingAHeroSacrificesACopyButNotOneInADeck()
        {
            using (var h = new GameHarness())
            {
                // Three copies; the third leads the second deck.
                SerializableHero[] copies = Enumerable.Range(0, 3).Select(i => new SerializableHero { HeroDefinitionId = 1 }).ToArray();
                // The record is captured inside the callback so the asserts at the end can read
                // the server's copy of the heroes.
                UserRecord record = null;
                HeroDeckTeamPanel panel = OpenHeroPanel(h, r =>
                {
                    record = r;
                    r.User.Heroes.AddRange(copies);
                    // Decks[1] is the second deck. Making copies[2] its leader is what the feeder
                    // check at 232 rejects.
                    r.User.Decks[1].SetHero(DeckSlot.Leader, copies[2].HeroInstanceId);
                });
                panel.OnChangeStateToEvolve();
                var tab = panel.GetComponentInChildren<EvolveHeroesTab>();
                var label = Get<UILabel>(tab, "errorLabel");
                var button = Get<UIButton>(tab, "evolveButton");

                // copies[0] is the hero to evolve. copies[2], which leads a deck, goes in as the
                // feeder, so the tab shows the in-deck error and keeps the button disabled.
                Drag(Card(panel, copies[0]), Get<HeroDragDropContainer>(tab, "evolvingHeroSlot").gameObject);
                Drag(Card(panel, copies[2]), Get<HeroDragDropContainer>(tab, "feederHeroSlot").gameObject);
                Assert.Equal(PriroRex.String("UI_EVOLVE_HERO_ERROR_SACRIFICE_HERO_IN_DECK"), label.text);
                Assert.False(button.isEnabled);

                // Replacing the feeder with copies[1], which is in no deck, clears the error and
                // enables the button.
                Drag(Card(panel, copies[1]), Get<HeroDragDropContainer>(tab, "feederHeroSlot").gameObject);
                Assert.Equal(PriroRex.String("UI_EVOLVE_HERO_EVERYTHING_READY"), label.text);
                Assert.True(button.isEnabled);
                tab.OnEvolveButtonPressed(); // as the prefab wires the button
                // The evolve request waits on a confirmation box, and its buttonOne confirms.
                ClickBoxButton("buttonOne");
                // Both must hold: the reveal is on top and the client has dropped the sacrificed
                // copy.
                h.RunUntil(() => h.TopPanel is GachaPullVisualizerHUD && h.Controller.UserInformation.GetHeroByInstanceId(copies[1].HeroInstanceId) == null);
                // The reveal shows the hero as evolved.
                h.RunUntil(() => Get<UILabel>(h.TopPanel, "HeroName").text != string.Empty);
                // The reveal's evolutionSprite is enabled because the hero shown is the evolved
                // one, not a new summon.
                Assert.True(Get<UISprite>(h.TopPanel, "evolutionSprite").enabled);

                // Server and client both show evolution 1 for the kept copy. The feeder is gone
                // from the server record.
                Assert.Equal(1, record.User.GetHeroByInstanceId(copies[0].HeroInstanceId).HeroEvolution);
                Assert.Null(record.User.GetHeroByInstanceId(copies[1].HeroInstanceId));
                Assert.Equal(1, h.Controller.UserInformation.GetHeroByInstanceId(copies[0].HeroInstanceId).HeroEvolution);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void BuyingHeroSlotsNeedsPremiumCurrencyAndGrowsTheHeroList()
        {
            using (var h = new GameHarness())
            {
                UserRecord record = null;
                // The callback keeps the record and sets Premium to 0, so the first purchase must
                // be refused.
                HeroDeckTeamPanel panel = OpenHeroPanel(h, r => (record = r).Premium = 0);
                // The size is taken before any purchase and is the base for the growth checks
                // below.
                int size = record.User.MaxHeroListSize;
                panel.OnBuySlotsClicked();
                var tab = panel.GetComponentInChildren<BuySlotsTab>();
                // The price label is empty until the tab has its price. The shown 20 matches the
                // premium granted at 272.
                h.RunUntil(() => Get<UILabel>(tab, "buyButtonLabel").text != string.Empty);
                Assert.Equal("20", Get<UILabel>(tab, "buyButtonLabel").text);
                Assert.True(Get<UIButton>(tab, "buyButton").isEnabled);

                // With 0 premium the purchase ends in the not-enough-rubies box and
                // MaxHeroListSize stays the same on the server.
                tab.OnPurchasePack(); // as the prefab wires the button
                h.RunUntil(() => h.MessageText != null);
                Assert.Equal(PriroRex.String("UI_NOTENOUGHRUBIES"), MessageBox.current.Title);
                Assert.Equal(size, record.User.MaxHeroListSize);
                ClickBoxButton("buttonOne");

                // Exactly the shown price, so after a successful purchase Premium is back to 0, as
                // checked at 280.
                record.Premium = 20;
                tab.OnPurchasePack();
                // Both must hold: the success box is showing and the client's list size has grown.
                h.RunUntil(() => h.MessageText != null && h.Controller.UserInformation.MaxHeroListSize > size);

                Assert.Equal(PriroRex.String("UI_HERO_SLOT_PURCHASE_SUCCESS"), MessageBox.current.Title);
                // The description and the record both show size plus HeroSlotsPerPack. For
                // example, a size of 30 and packs of 10 give "40".
                Assert.Equal(PriroRex.String("UI_HERO_SLOT_PURCHASE_SUCCESS_DESC", PriroRex.Number(size + h.Server.Data.HeroSlotsPerPack)), h.MessageText);
                Assert.Equal(size + h.Server.Data.HeroSlotsPerPack, record.User.MaxHeroListSize);
                Assert.Equal(record.User.MaxHeroListSize, h.Controller.UserInformation.MaxHeroListSize);
                Assert.Equal(0, record.Premium);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void HeroCardAndSkillPopupShowTheDefinitions()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                // The running event (its hero bonus shows) is asked for once the world is entered.
                h.RunUntil(() => h.Controller.CurrentEventId != 0);
                // The event info shows the event's hero (3), whose icon opens its card.
                UICamera.Click(h.Controller.UIManager.HUD.eventInfoButton);
                // Runs until the event info panel has built its event-specific entry, which holds
                // the hero icon.
                h.RunUntil(() => h.TopPanel.GetComponentsInChildren<EventSpecificInfoData>().Any());
                h.TopPanel.GetComponentInChildren<EventSpecificInfoData>().GetComponentInChildren<IconHero>().OnHeroIconClicked(); // as the prefab wires the button
                // The icon's click pushes the hero card at once, so it is on top with no frames
                // run.
                var card = Assert.IsType<HeroCardPanel>(h.TopPanel);

                Assert.Equal("Earth Archer", Get<UILabel>(card, "nameLabel").text);
                // 150 HP at level 1 (attack a tenth of it), with the running event's bonus of 1.2 for its hero.
                Assert.Equal("180", Get<UILabel>(card, "healthLabel").text);
                Assert.Equal("18", Get<UILabel>(card, "attackLabel").text);

                // The card's first skill icon shows the hero's first spell.
                Get<UITable>(card, "skillTable").GetComponentsInChildren<SkillIcon>().First().OnSkillIconClicked();
                // The skill icon's click likewise pushes the popup at once.
                var popup = Assert.IsType<SkillInfoPopup>(h.TopPanel);

                Assert.Equal("Stone Arrow", Get<UILabel>(popup, "nameLabel").text);
                // The cooldown, range, damage and stun texts are the first spell's definition as
                // formatted by the popup.
                Assert.Equal("Cooldown: 10 s", Get<UILabel>(popup, "cooldownLabel").text);
                Assert.Equal("Range: 10 m", Get<UILabel>(popup, "rangeLabel").text);
                Assert.Contains("Deals 150% spell damage", Get<UILabel>(popup, "statsLabel").text);
                Assert.Contains("Stuns for 2 s", Get<UILabel>(popup, "effectsLabel").text);
                h.AssertNoExceptions();
            }
        }

        /// <summary>Goes to town (prepare changes the user's record on the way) and opens the hero panel on its loadout tab by the HUD's button.</summary>
        private static HeroDeckTeamPanel OpenHeroPanel(GameHarness h, System.Action<UserRecord> prepare)
        {
            // InTown applies prepare on the server record, then enters the town and closes the
            // log-in bonus, so the HUD is free to click.
            InTown(h, prepare);
            UICamera.Click(h.Controller.UIManager.HUD.heroesButton);
            // The click opens the panel at once. The two frames let it lay out its hero cards
            // before callers drag them.
            var panel = Assert.IsType<HeroDeckTeamPanel>(h.TopPanel);
            h.Run(2);
            return panel;
        }

        private static HeroDropItem Card(HeroDeckTeamPanel panel, SerializableHero hero)
        {
            // Finds the hero's card by instance id among heroDropItemList. Single fails the test
            // if the hero has no card or more than one.
            return panel.heroDropItemList.Select(x => x.GetComponent<HeroDropItem>()).Single(x => x.HeroInstanceId == hero.HeroInstanceId);
        }
    }
}
