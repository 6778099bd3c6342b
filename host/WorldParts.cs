// The start: the parts of the worlds that the scenes and prefabs would hold and the code relies on: the tutorial
// level's triggers, the HUD's ability buttons, party panel and the parts the tutorial finds by path, and the models
// the content names (blank placeholder models, as missing art is).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Photon.MmoDemo.Common;
using UnityEngine;

namespace Host
{
    public static class WorldParts
    {
        /// <summary>
        /// The tutorial level's triggers on the player's path (the level's layout, which the server's tutorial dungeon
        /// shares: the player starts at the origin and goes along +z past the enemies, the throwable, the chest and
        /// the spire): boxes across the path, each calling its phase of the tutorial manager when the player enters it.
        /// </summary>
        private static readonly Tuple<float, string>[] TutorialTriggers =
        {
            Tuple.Create(5f, "TriggerPhaseNextGoal"),
            Tuple.Create(13.2f, "TriggerPhaseThrowableIntro"),
            Tuple.Create(18f, "TriggerPhaseChestIntro"),
            Tuple.Create(25f, "TriggerPhaseFinalStretch")
        };

        /// <summary>Slots a party shows in the HUD's party panel.</summary>
        private const int PartySlots = 4;

        /// <summary>
        /// The app's precached assets ("Precached/&lt;asset name&gt;", which AssetLoader loads before any bundle): one
        /// blank placeholder model for each model the content's bundle definitions list, holding what the code takes
        /// from a model (its animation with blank clips, sounds, effects and collider), and a blank texture for each
        /// texture.
        /// </summary>
        public static void RegisterModels()
        {
            GameObject model = Placeholders.Prefab("Model", typeof(HumanoidCharacterAnimation), typeof(CharacterSoundController),
                typeof(CharacterEffectController), typeof(AnimationEventReceiver), typeof(AppearanceModifier), typeof(SkinnedMeshRenderer), typeof(BoxCollider));
            // Its clips are blank, one under each name the animation script plays.
            var character = model.GetComponent<HumanoidCharacterAnimation>();
            Animation animation = character.animationComponent;
            for (Type t = character.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(string) && f.Name.EndsWith("AnimName", StringComparison.Ordinal)))
                {
                    f.SetValue(character, f.Name);
                    animation.AddClip(new AnimationClip(), f.Name);
                }
            }

            // With each weapon, or none, it idles, runs and attacks with blank clips of its own.
            foreach (WeaponChangeableAnimations set in character.weaponSetAnimationController.AllWeaponAnimSets())
            {
                set.combatIdleAnimName = "combatIdle";
                set.runAnimName = "combatRun";
                set.attackAnimNames.Add("attack");
            }

            foreach (string clip in new[] { "combatIdle", "combatRun", "attack" })
            {
                animation.AddClip(new AnimationClip(), clip);
            }

            // A blank head and hair to put on, and a skin colour.
            var appearance = model.GetComponent<AppearanceModifier>();
            Layout.Set(appearance, "heads", new[] { Placeholders.Prefab("Head", typeof(MeshRenderer)) });
            Layout.Set(appearance, "hairs", new[] { Placeholders.Prefab("Hair", typeof(MeshRenderer)) });
            Layout.Set(appearance, "skinColors", new[] { Color.white });

            // The textures (the event map, the heroes' portraits under their ids) are blank.
            string file = Path.Combine(ContentServer.Folder, "Definitions", "BundleDefinitions.xml");
            foreach (XElement bundle in XDocument.Load(file).Descendants("BundleDefinition"))
            {
                bool textures = (string)bundle.Element("Name") == "Textures";
                foreach (XElement name in bundle.Descendants("BundledAsset").Elements("AssetName"))
                {
                    Resources.Register("Precached/" + name.Value, textures ? (UnityEngine.Object)new Texture2D(1, 1) : model);
                }
            }
        }

        /// <summary>The tutorial level's triggers, wired to the level's tutorial manager.</summary>
        public static void AddTutorialTriggers(TutorialDungeonManager_V2 manager)
        {
            foreach (Tuple<float, string> trigger in TutorialTriggers)
            {
                GameObject go = Placeholders.NewObject("TutorialTrigger " + trigger.Item2);
                go.transform.position = new Vector3(0f, 0f, trigger.Item1);
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(40f, 10f, 2f);
                go.AddComponent<TutorialTrigger>().onTriggerEnter.Add(new EventDelegate(manager, trigger.Item2));
                go.SetActive(true);
            }
        }

        /// <summary>
        /// The HUD prefab's parts: a button per ability slot in its ability bar, and the party panel in its dungeon
        /// group (the party's members and their health), a slot per member (made once, as Layout asks).
        /// </summary>
        public static void FillHud(HUD hud)
        {
            var buttons = Layout.Get<IList>(hud.abilityBar, "abilityButtons");
            if (buttons.Count > 0)
            {
                return;
            }

            // The tutorial's arrows find the goal panel's title, the action button and the first ability button by
            // their paths in the HUD.
            Transform bottomRight = At(hud.transform, "DepthOffset/Anchor Bottom Right");
            hud.abilityBar.name = "Ability Bar";
            hud.abilityBar.transform.parent = bottomRight;
            At(bottomRight, "Action Button/Action Background").gameObject.AddComponent<UISprite>();
            At(hud.transform, "DepthOffset/Anchor Top Center/Active Goal Panel/[2] Current Goal/Title").gameObject.AddComponent<UILabel>();

            // The button script is internal to the game: it is reached by its name.
            Type buttonType = typeof(AbilityBar).Assembly.GetType("NGAbilityButton");
            foreach (AbilitySlot slot in Enum.GetValues(typeof(AbilitySlot)).Cast<AbilitySlot>().Distinct())
            {
                Component button = Placeholders.Add(Placeholders.NewObject("[" + ((int)slot + 1) + "] Ability Button", hud.abilityBar.gameObject), buttonType);
                Layout.Set(button, "Slot", slot);
                Placeholders.NewObject("Button (Background)", button.gameObject).AddComponent<UISprite>();
                buttons.Add(button);
            }

            var dungeonGroup = Layout.Get<GameObject>(hud, "dungeonGroup");
            var party = Placeholders.NewObject("Party Panel", dungeonGroup).AddComponent<PartyPanel>();
            var items = Layout.Get<List<PartyPanelItem>>(party, "partyPanelItems");
            for (int i = 0; i < PartySlots; i++)
            {
                items.Add((PartyPanelItem)Placeholders.Add(Placeholders.NewObject("Member " + i, party.gameObject), typeof(PartyPanelItem)));
            }
        }

        /// <summary>The object at the path below the parent, its missing parts made blank.</summary>
        private static Transform At(Transform parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                parent = parent.Find(name) ?? Placeholders.NewObject(name, parent.gameObject).transform;
            }

            return parent;
        }
    }
}
