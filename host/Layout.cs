// The start: what the scenes and prefabs hold beyond blank references (see Placeholders): the values set in the
// editor, the parts a tray, table or group holds, and the entries of lists of plain serializable classes. Each in its
// plainest working form; each is made once, however often its component is filled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.MmoDemo.Common;
using UnityEngine;

namespace Host
{
    public static class Layout
    {
        /// <summary>The node points the map of each difficulty holds (more than a stage's runs need).</summary>
        private const int MapPointsPerDifficulty = 20;

        /// <summary>The crystal tiles on one page of the summon panel.</summary>
        private const int CrystalTilesPerPage = 8;

        /// <summary>The slots of the sell tab: heroes sold at once.</summary>
        private const int SellSlots = 5;

        /// <summary>The language key of the event's time left (days, hours, minutes, seconds).</summary>
        private const string EventTimeLeftKey = "UI_EVENT_TIME_LEFT";

        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Each toggle of the options and the handler its change calls.</summary>
        private static readonly string[,] OptionToggles =
        {
            { "soundToggle", "OnSoundToggled" }, { "musicToggle", "OnMusicToggled" }, { "damageNumbersToggle", "OnDamageNumbersToggled" },
            { "eventNotificationsToggle", "OnEventNotificationsToggled" }, { "dailyBonusNotificationToggle", "OnDailyBonusNotificationsToggled" },
            { "freeSummonNotificationToggle", "OnFreeSummonNotificationsToggled" }, { "displayShadowsToggle", "OnDisplayShadows" },
            { "fixedJoystickToggle", "OnDynamicJoystickToggled" }, { "displayJoystickToggle", "OnDynamicJoystickVisualsToggled" },
            { "recordVideoToggle", "OnRecordVideoToggled" }, { "faceCamToggle", "OnFaceCamToggled" }
        };

        private static readonly Dictionary<Type, Action<Component, int>> Layouts = new Dictionary<Type, Action<Component, int>>
        {
            { typeof(NGUIManager), (c, depth) => AchievementPopup((NGUIManager)c) },
            { typeof(HUD), (c, depth) => Hud((HUD)c, depth) },
            { typeof(EmoteWindow), (c, depth) => EmoteButtonLabel((EmoteWindow)c) },
            { typeof(MapPanel), (c, depth) => Map((MapPanel)c) },
            { typeof(SummonHeroesPanel), (c, depth) => Summon((SummonHeroesPanel)c, depth) },
            // A crystal tile is a sprite of its own.
            { typeof(SummonHeroesGridItem), (c, depth) => Needs<UISprite>(c) },
            { typeof(LoadoutTab), (c, depth) => Loadout((LoadoutTab)c) },
            { typeof(HeroDeckTeamPanel), (c, depth) => HeroList((HeroDeckTeamPanel)c) },
            { typeof(SellHeroesTab), (c, depth) => Sell((SellHeroesTab)c, depth) },
            { typeof(HeroCardPanel), (c, depth) => SkillTables(c, depth) },
            { typeof(EventInfoHelpPanel), (c, depth) => EventTimeLeft((EventInfoHelpPanel)c, depth) },
            { typeof(OptionsPanel), (c, depth) => Options((OptionsPanel)c) },
            // The event's hero icon opens the hero's card.
            { typeof(EventSpecificInfoData), (c, depth) => Set(Get<IconHero>(c, "heroIcon"), "allowCardPreviewer", true) },
            { typeof(TutorialManager), (c, depth) => Tutorials((TutorialManager)c, depth) },
            // A day of the log-in bonus shows as not yet received until the panel marks it.
            { typeof(LogInBonusItem), (c, depth) => Get<GameObject>(c, "onBackground").SetActive(false) },
            // The completion panel's counters (points and rank) show whole numbers in the language's format.
            { typeof(LabelTicker), (c, depth) => { Set(c, "formatWithRenbedorLocalize", true); Set(c, "isInteger", true); } },
            { typeof(DungeonCompletionPanel), (c, depth) => VideoButton(c, depth) }
        };

        /// <summary>Completes a component whose references Placeholders has just filled.</summary>
        public static void Complete(Component component, int depth)
        {
            Action<Component, int> layout;
            if (Layouts.TryGetValue(component.GetType(), out layout))
            {
                layout(component, depth);
            }
        }

        /// <summary>The achievement popup's main panel is on the popup's own object, which the manager moves in and out.</summary>
        private static void AchievementPopup(NGUIManager manager)
        {
            PopupDialogueBox popup = manager.AchievementPopupPrefab;
            Needs<UIPanel>(popup);
            Set(popup, "mainPanel", popup.GetComponent<UIPanel>());
        }

        /// <summary>
        /// The completion panel's button that shares the dungeon's video (VideoButton hides it where the recorder is
        /// unsupported).
        /// </summary>
        private static void VideoButton(Component panel, int depth)
        {
            var video = Child<VideoButton>(panel.gameObject, depth);
            var button = (UIButton)Placeholders.Add(video.gameObject, typeof(UIButton), depth + 1);
            if (button.onClick.Count == 0)
            {
                button.onClick.Add(new EventDelegate(video, "ShareVideo"));
            }
        }

        /// <summary>
        /// The emote tray holds the emote window; the town's group holds the guild chat window (hidden in
        /// dungeons with its group); the dungeon's parts are WorldParts'.
        /// </summary>
        private static void Hud(HUD hud, int depth)
        {
            GameObject tray = Get<GameObject>(Get<ButtonTray>(hud, "emoteTray"), "trayContainer");
            Child<EmoteWindow>(tray, depth);
            Child<ChatMessageWindow>(Get<GameObject>(hud, "homeGroup"), depth);
            WorldParts.FillHud(hud);
        }

        /// <summary>An emote button shows its emote's name on a label.</summary>
        private static void EmoteButtonLabel(EmoteWindow window)
        {
            var prefab = Get<GameObject>(window, "emoteButtonPrefab");
            if (prefab != null && prefab.GetComponentsInChildren<UILabel>(true).Length == 0)
            {
                prefab.AddComponent<UILabel>();
            }
        }

        /// <summary>
        /// A button and a row of node points for each difficulty, in the order Easy, Medium, Hard; the map
        /// scrolls in a panel of its own, whose spring (at rest until the map centres a node) glides it.
        /// </summary>
        private static void Map(MapPanel map)
        {
            var view = Get<UIScrollView>(map, "scrollView");
            Needs<SpringPanel>(view);
            view.GetComponent<SpringPanel>().enabled = false;
            Set(map, "springPanel", view.GetComponent<SpringPanel>());
            var buttons = Get<List<MapDifficultyData>>(map, "difficultyButtons");
            var roots = Get<List<MapNodePlacementRoot>>(map, "mapNodePlacementRoots");
            if (buttons.Count > 0)
            {
                return;
            }

            foreach (EventDifficulty difficulty in Enum.GetValues(typeof(EventDifficulty)))
            {
                GameObject button = Placeholders.NewObject(difficulty + "Button", map.gameObject);
                var highlight = Placeholders.NewObject("Highlight", button).AddComponent<UISprite>();
                buttons.Add(new MapDifficultyData { difficulty = difficulty, button = button.AddComponent<UIButton>(), highlightSprite = highlight });

                GameObject root = Placeholders.NewObject(difficulty + "Points", map.gameObject);
                for (int i = 0; i < MapPointsPerDifficulty; i++)
                {
                    Placeholders.NewObject("pt_" + i, root);
                }

                roots.Add(new MapNodePlacementRoot { difficulty = difficulty, root = root.transform });
            }
        }

        /// <summary>
        /// A page of crystal tiles, and a summon slot for each the user has; a slot's unlock button shows with
        /// the rest of what a locked slot shows.
        /// </summary>
        private static void Summon(SummonHeroesPanel panel, int depth)
        {
            Set(panel, "maxGridItemsPerPage", CrystalTilesPerPage);
            var slots = Get<List<SummonSlot>>(panel, "summonSlots") ?? new List<SummonSlot>();
            Set(panel, "summonSlots", slots);
            while (slots.Count < GameConstants.MaxSummonSlots)
            {
                slots.Add(New<SummonSlot>(panel.gameObject, "summonSlots" + slots.Count, depth));
            }

            for (int i = 0; i < slots.Count; i++)
            {
                Set(slots[i], "summonSlotIndex", i);
                Get<UIButton>(slots[i], "unlockButton").transform.parent = Get<GameObject>(slots[i], "showWhenLockedGroup").transform;
            }
        }

        /// <summary>Each deck container stands for its slot of the deck.</summary>
        private static void Loadout(LoadoutTab tab)
        {
            Set(tab.LeaderContainer, "slotId", DeckSlot.Leader);
            Set(tab.slot1Container, "slotId", DeckSlot.Supporter1);
            Set(tab.slot2Container, "slotId", DeckSlot.Supporter2);
            Set(tab.slot3Container, "slotId", DeckSlot.Supporter3);
        }

        /// <summary>The hero list takes a card dropped on it, and each slot of the tabs hands a card it gives up back to it.</summary>
        private static void HeroList(HeroDeckTeamPanel panel)
        {
            Needs<UIDragDropContainer>(panel.InventoryGrid);
            foreach (HeroDragDropContainer slot in panel.GetComponentsInChildren<HeroDragDropContainer>(true))
            {
                Set(slot, "returnContainer", panel.InventoryGrid.GetComponent<UIDragDropContainer>());
            }
        }

        private static void Sell(SellHeroesTab tab, int depth)
        {
            var slots = (Get<HeroDragDropContainer[]>(tab, "slots") ?? new HeroDragDropContainer[0]).ToList();
            while (slots.Count < SellSlots)
            {
                slots.Add(New<HeroDragDropContainer>(tab.gameObject, "slots" + slots.Count, depth));
            }

            Set(tab, "slots", slots.ToArray());
        }

        /// <summary>The active and the passive skill table hold a skill icon for each ability slot.</summary>
        private static void SkillTables(Component panel, int depth)
        {
            int abilities = Enum.GetValues(typeof(AbilitySlot)).Cast<AbilitySlot>().Count(x => x < AbilitySlot.AbilityHome);
            foreach (string name in new[] { "skillTable", "passiveSkillTable" })
            {
                Transform table = Get<UITable>(panel, name).transform;
                while (table.childCount < abilities)
                {
                    New<SkillIcon>(table.gameObject, "Skill" + table.childCount, depth);
                }
            }
        }

        private static void EventTimeLeft(EventInfoHelpPanel panel, int depth)
        {
            Child<EventTimeLeftDisplay>(panel.gameObject, depth).TimeLeftLocTag = EventTimeLeftKey;
        }

        /// <summary>A change of each option's toggle calls its handler.</summary>
        private static void Options(OptionsPanel panel)
        {
            for (int i = 0; i < OptionToggles.GetLength(0); i++)
            {
                var toggle = Get<UIToggle>(panel, OptionToggles[i, 0]);
                if (toggle.onChange.Count == 0)
                {
                    toggle.onChange.Add(new EventDelegate(panel, OptionToggles[i, 1]));
                }
            }
        }

        /// <summary>
        /// The screen tutorials in the order the player meets them. Each runs on into the next until one
        /// leaves the town (entering a dungeon) or ends the sequence; the rest run on a later entry.
        /// </summary>
        private static void Tutorials(TutorialManager manager, int depth)
        {
            var list = Get<List<Tutorial>>(manager, "OrderedTutorialList") ?? new List<Tutorial>();
            Set(manager, "OrderedTutorialList", list);
            if (list.Count > 0)
            {
                return;
            }

            Type[] order = { typeof(FreeSummonTutorial), typeof(DeckTutorialBasic), typeof(EnterDungeonTutorial), typeof(TrainHeroTutorial), typeof(TutorialEnd), typeof(InboxTutorial) };
            foreach (Type type in order)
            {
                var tutorial = (Tutorial)Placeholders.Add(Placeholders.NewObject(type.Name, manager.gameObject), type, depth + 1);
                tutorial.continuesToNext = type != typeof(EnterDungeonTutorial) && type != typeof(TutorialEnd) && type != typeof(InboxTutorial);
                list.Add(tutorial);
            }
        }

        /// <summary>The script under the object, else a new child holding it.</summary>
        private static T Child<T>(GameObject parent, int depth) where T : Component
        {
            return parent.GetComponentsInChildren<T>(true).FirstOrDefault() ?? New<T>(parent, typeof(T).Name, depth);
        }

        /// <summary>A new child of the object holding the script, its references filled.</summary>
        private static T New<T>(GameObject parent, string name, int depth) where T : Component
        {
            return (T)Placeholders.Add(Placeholders.NewObject(name, parent), typeof(T), depth + 1);
        }

        /// <summary>The component on the object of the given one (a tile's sprite, a scroll view's spring).</summary>
        private static void Needs<T>(Component component) where T : Component
        {
            if (component != null && component.GetComponent<T>() == null)
            {
                component.gameObject.AddComponent<T>();
            }
        }

        /// <summary>A field of the object, public or not, declared on its type or a base type.</summary>
        public static T Get<T>(object target, string name)
        {
            return (T)Field(target.GetType(), name).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }

            throw new MissingFieldException(type.Name, name);
        }
    }
}
