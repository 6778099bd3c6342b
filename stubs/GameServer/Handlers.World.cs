// Stands in for the game's server: a plain dungeon (enemies that approach and hit back, goals, the tutorial's points of interest), the town's NPC, revive and party.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;
using Op = Photon.MmoDemo.Common.OperationCode;
using Key = Photon.MmoDemo.Common.ParameterCode;
using Attribute = Photon.MmoDemo.Common.Attribute;

namespace GameServerStandIn
{
    internal static partial class Handlers
    {
        // Metres within which an enemy hits the avatar it approaches, and around a throwable's landing point.
        private const float EnemyReach = 2f;
        private const float ThrowRadius = 3f;
        // Metres from a point of interest that count as reaching it.
        private const float ReachRadius = 3f;
        // Hits of the player's basic attack an enemy takes (ServerRpgStats sizes its health with it).
        private const int HitsToDie = 3;
        private const int PartySize = 4;
        private const int FindEnemiesGoal = 1;
        private const int KillEnemiesGoal = 2;
        private const int DestroySpireGoal = 3;
        // What the tutorial's chest holds (an inventory item id and count).
        private const int ChestItem = 2;
        private const int ChestItemCount = 1;
        private const int DialogueId = 1;
        private const string DialogueKey = "NPC_TOWNSPERSON_DIALOGUE";
        // Model ids of what the server places (the client loads each by id).
        private const int EnemyModel = 101;
        private const int SpireModel = 102;
        private const int ChestModel = 103;
        private const int ThrowableModel = 104;
        private const int TownspersonModel = 105;

        #region Entering and leaving

        // After WorldLoaded (which gives the avatar full health): the client's interest area attached to it, the
        // world's items and points of interest; in a dungeon the others there get the new party member.
        private static void EnteredWorld(Session s, World world)
        {
            s.Dead = false;
            s.Target = null;
            s.CarriedModel = 0;
            s.Cooldowns.Clear();
            Populate(s.Server, world);
            s.AfterResponse(Op.InterestAreaAttached, Avatar(s));
            foreach (var npc in world.Npcs)
            {
                s.After(EventCode.ItemSubscribed, P(Key.ItemType, (byte)npc.Type, Key.ItemId, npc.Id, Key.Position, npc.Position, Key.Rotation, NoRotation, Key.Velocity, new float[3],
                    Key.InterestAreaType, (byte)0, Key.Revision, npc.Revision));
            }

            foreach (var poi in world.Pois)
            {
                s.After(EventCode.POIAdded, P(Key.PointOfInterestId, poi.Id, Key.PointOfInterestPosition, poi.Position, Key.POIType, (int)POIType.Ping));
            }

            if (world.Type == WorldType.Dungeon)
            {
                Others(s).ForEach(x => x.Event(EventCode.PartyMemberAdded, P(Key.Parameters, PartyData(s))));
            }
        }

        // An instance of the block that others are playing, with room and goals left: players entering the
        // same stage play it together (its party).
        private static World OpenDungeon(Session s, EventBlockDefinition block)
        {
            return s.Server.Online.Values.Select(x => x.World).FirstOrDefault(x => x != null && x.Type == WorldType.Dungeon && !x.IsTutorial && x.BlockId == block.BlockId
                && !x.Completed && x.Members.Count < PartySize && !x.Members.Contains(s));
        }

        // Before the avatar leaves its world: the enemies it fought forget it, the party loses it.
        private static void LeavingWorld(Session s)
        {
            s.World.Npcs.Where(x => x.Aggro == s).ToList().ForEach(x => x.Aggro = null);
            if (s.World.Type == WorldType.Dungeon)
            {
                Others(s).ForEach(x => x.Event(EventCode.PartyMemberRemoved, P(Key.Parameters, new Dictionary<object, object> { { (byte)0, s.AvatarId } })));
            }
        }

        // On the first entry: the town's townsperson; in a dungeon its enemies and goals, and in the
        // tutorial also the throwable, the chest and the spire with the intro-combat, chest and spire
        // points of interest (in the order the tutorial takes them), and before the fight a goal of
        // reaching the enemies (the tutorial starts its combat phase when the kill goal comes next).
        private static void Populate(Server server, World world)
        {
            if (world.Populated) return;
            world.Populated = true;
            if (world.Type == WorldType.Town)
            {
                Place(server, world, NpcKind.Townsperson, ItemType.NonPlayerCharacter, "NPC_TOWNSPERSON", TownspersonModel, 3f, 3f);
                return;
            }

            var data = server.Data;
            int deckPower = world.DeckPower;
            var enemies = world.IsTutorial ? new[] { -1.5f, 1.5f } : new[] { -2f, 0f, 2f };
            int introCombat = 0;
            if (world.IsTutorial)
            {
                introCombat = AddPoi(server, world, 0f, 10f);
                world.Goals.Add(new WorldGoal { Id = FindEnemiesGoal, Name = "WORLDGOAL_GOAL_FIND_ENEMIES", Target = 1, Reach = world.Pois[0] });
            }

            world.Goals.Add(new WorldGoal { Id = KillEnemiesGoal, Name = "WORLDGOAL_GOAL_KILL_ENEMIES", Target = enemies.Length });
            foreach (float x in enemies)
            {
                var enemy = Place(server, world, NpcKind.Enemy, ItemType.NonPlayerCharacter, "NPC_ENEMY", EnemyModel, x, 10f + Math.Abs(x));
                enemy.Stats = new NpcDefinition { DeckPower = deckPower };
                data.Rpg.SetNPCAttributes(enemy.Stats, HitsToDie, data.Stats);
                enemy.MaxHealth = enemy.Health = (int)Math.Round(enemy.Stats.Attributes[Attribute.Health] * data.Rpg.GetNpcHealthBonusForPlayerCount(1));
                enemy.GoalId = KillEnemiesGoal;
                enemy.PoiId = introCombat;
            }

            if (!world.IsTutorial) return;
            Place(server, world, NpcKind.Throwable, ItemType.NonPlayerCharacter, "NPC_THROWABLE", ThrowableModel, 1f, 15f);
            var chest = Place(server, world, NpcKind.Chest, ItemType.NonPlayerCharacter, "NPC_CHEST", ChestModel, 0f, 20f);
            chest.PoiId = AddPoi(server, world, 0f, 20f);
            world.Goals.Add(new WorldGoal { Id = DestroySpireGoal, Name = "WORLDGOAL_QUOTA_COUNTER", Target = 1 });
            var spire = Place(server, world, NpcKind.Spire, ItemType.Destructible, "NPC_SPIRE", SpireModel, 0f, 30f);
            spire.MaxHealth = spire.Health = (int)Math.Round(deckPower * data.Stats.HealthToDamageMultiplierPlayer * HitsToDie);
            spire.GoalId = DestroySpireGoal;
            spire.PoiId = AddPoi(server, world, 0f, 30f);
        }

        private static Npc Place(Server server, World world, NpcKind kind, ItemType type, string name, int model, float x, float z)
        {
            var npc = new Npc { Id = server.NewAvatarId(), Kind = kind, Type = type, Name = name, ModelId = model, Position = new[] { x, 0f, z }, Aggressive = kind == NpcKind.Enemy || kind == NpcKind.Spire };
            npc.MaxHealth = npc.Health = 1;
            world.Npcs.Add(npc);
            return npc;
        }

        private static int AddPoi(Server server, World world, float x, float z)
        {
            var poi = new Poi { Id = server.NewAvatarId(), Position = new[] { x, 0f, z } };
            world.Pois.Add(poi);
            return poi.Id;
        }

        #endregion

        #region Items, goals and party

        private static List<Session> Others(Session s)
        {
            return s.World == null ? new List<Session>() : s.World.Members.Where(x => x != s).ToList();
        }

        // The event to one member of the world: after the reply when it is the one whose request is handled.
        private static void Tell(Session s, Session to, EventCode code, Dictionary<byte, object> parameters)
        {
            if (to == s)
            {
                s.After(code, parameters);
            }
            else
            {
                to.Event(code, parameters);
            }
        }

        // The event to everyone in the world, the requester after the reply (s null: all now, as from the tick).
        private static void ToAll(Session s, World world, EventCode code, Dictionary<byte, object> parameters)
        {
            world.Members.ToList().ForEach(x => Tell(s, x, code, parameters));
        }

        private static Npc FindNpc(Session s, Dictionary<byte, object> p)
        {
            int id = Int(p, Key.TargetId);
            return s.World == null ? null : s.World.Npcs.FirstOrDefault(x => x.Id == id && (byte)x.Type == Int(p, Key.TargetType));
        }

        private static Dictionary<byte, object> NpcKey(Npc npc, params object[] keysAndValues)
        {
            var parameters = P(keysAndValues);
            parameters[(byte)Key.ItemType] = (byte)npc.Type;
            parameters[(byte)Key.ItemId] = npc.Id;
            return parameters;
        }

        private static Dictionary<object, object> NpcProperties(Server server, Npc npc)
        {
            return new Dictionary<object, object>
            {
                { (byte)ItemProperties.Text, npc.Name },
                { (byte)ItemProperties.Health, npc.Health },
                { (byte)ItemProperties.MaxHealth, npc.MaxHealth },
                { (byte)ItemProperties.Aggressive, npc.Aggressive },
                { (byte)ItemProperties.Interactable, npc.Interactable },
                { (byte)ItemProperties.ModelId, npc.ModelId },
                { (byte)ItemProperties.Speeds, new[] { server.Data.Rpg.RunSpeed, server.Data.Rpg.WalkSpeed } }
            };
        }

        // No reply: the properties of an item the server placed come as ItemProperties (none when it is gone).
        private static void GetNpcProperties(Session s, int itemId)
        {
            var npc = s.World == null ? null : s.World.Npcs.FirstOrDefault(x => x.Id == itemId);
            if (npc != null)
            {
                s.Event(EventCode.ItemProperties, NpcKey(npc, Key.Revision, npc.Revision, Key.ItemProperties, NpcProperties(s.Server, npc)));
            }
        }

        private static void NpcChanged(Session s, World world, Npc npc, Dictionary<object, object> properties)
        {
            npc.Revision++;
            ToAll(s, world, EventCode.ItemPropertiesSet, NpcKey(npc, Key.Revision, npc.Revision, Key.ItemProperties, properties));
        }

        private static Dictionary<object, object>[] Goals(Session s)
        {
            var goals = s.World == null ? new List<WorldGoal>() : s.World.Goals;
            return goals.Select(x => new Dictionary<object, object> { { "Id", x.Id }, { "Name", x.Name }, { "Current", x.Current }, { "Target", x.Target } }).ToArray();
        }

        // A member of the party as PartyMember reads it: id, health, alive, max health, name, affinity, class.
        private static Dictionary<object, object> PartyData(Session s)
        {
            var hero = LeaderHero(s);
            return new Dictionary<object, object>
            {
                { (byte)0, s.AvatarId }, { (byte)1, s.Health }, { (byte)2, !s.Dead }, { (byte)3, s.MaxHealth }, { (byte)4, s.Record.User.UserName ?? string.Empty },
                { (byte)5, hero == null ? 0 : (int)hero.AffinityType }, { (byte)6, hero == null ? 0 : (int)hero.WeaponAnimType }
            };
        }

        // The other players in the same dungeon instance.
        private static OperationResponse GetParty(Session s, Dictionary<byte, object> p)
        {
            var members = s.World != null && s.World.Type == WorldType.Dungeon ? Others(s).Select(PartyData).ToArray() : new Dictionary<object, object>[0];
            return Ok(Key.Parameters, members);
        }

        private static HeroDefinition LeaderHero(Session s)
        {
            return s.Record.Leader == null ? null : s.Data.Hero(s.Record.Leader.HeroDefinitionId);
        }

        #endregion

        #region Fighting

        private static OperationResponse SetTarget(Session s, Dictionary<byte, object> p)
        {
            s.Target = FindNpc(s, p);
            return null;
        }

        // No reply: the target (an enemy or the spire still standing) within the weapon's reach takes the player's damage.
        private static OperationResponse BasicAttack(Session s, Dictionary<byte, object> p)
        {
            var target = s.Target;
            if (s.Dead || s.World == null || target == null || !target.Fought || target.Health <= 0 || !s.World.Npcs.Contains(target)) return null;
            if (Distance(target.Position, s.Position) > Reach(s)) return null;
            Others(s).ForEach(x => x.Event(EventCode.ItemAttacked, Avatar(s, Key.AnimationId, Environment.TickCount)));
            Hit(s, target, 1f, 0);
            return null;
        }

        // One of the leader's spells, ready and castable: damage on the target (or, for an area, the enemies
        // around), or healing of the caster and the party around it.
        private static OperationResponse InvokeSpell(Session s, Dictionary<byte, object> p)
        {
            int spellId = Int(p, Key.SpellId);
            var hero = LeaderHero(s);
            var spell = s.Data.Spell(spellId);
            if (s.Dead) return Fail(ReturnCode.ErrorUserIsDead);
            if (s.World == null || hero == null || spell == null || !hero.Spells.Contains(spellId)) return Fail(ReturnCode.ErrorCannotActivate);
            DateTime ready;
            if (s.Cooldowns.TryGetValue(spellId, out ready) && ready > DateTime.UtcNow) return Fail(ReturnCode.ErrorCannotBeActivated);
            float damage = spell.Effects.OfType<DirectDamageDef>().Sum(x => x.DamageMultiplier) + spell.Effects.OfType<WeaponDamageDef>().Sum(x => x.DamageMultiplier);
            float healing = spell.Effects.OfType<DirectHealingDef>().Sum(x => x.ValueMultiplier);
            bool area = spell.Type == SpellType.AreaOfEffectUntargeted || spell.Type == SpellType.AreaOfEffectTargeted;
            var target = s.Target != null && s.Target.Fought && s.Target.Health > 0 && s.World.Npcs.Contains(s.Target) ? s.Target : null;
            if (damage > 0 && !area && (target == null || Distance(target.Position, s.Position) > spell.Range)) return Fail(ReturnCode.ErrorInvalidTargetPosition);
            s.Cooldowns[spellId] = DateTime.UtcNow.AddMilliseconds(spell.Cooldown);
            ToAll(s, s.World, EventCode.SpellCastEvent, Avatar(s, Key.SpellId, spellId, Key.Angle, 0));
            if (damage > 0)
            {
                var targets = area ? s.World.Npcs.Where(x => x.Fought && x.Health > 0 && Distance(x.Position, s.Position) <= spell.Radius).ToList() : new List<Npc> { target };
                targets.ForEach(x => Hit(s, x, damage, spellId));
            }

            if (healing > 0)
            {
                int amount = Math.Max(1, (int)Math.Round(PlayerDamageBase(s) * healing));
                s.World.Members.Where(x => !x.Dead && (x == s || Distance(x.Position, s.Position) <= spell.Radius)).ToList().ForEach(x => Heal(s, x, amount, spellId));
            }

            return Ok();
        }

        // The player's damage: its leader's attack at the hero's level and evolution, with the hero's affinity bonus against the stage's.
        private static float PlayerDamageBase(Session s)
        {
            var hero = LeaderHero(s);
            float bonus = hero == null || s.World == null ? 0f : s.Data.Stats.CalculateDeckAffinityBonus(hero.AffinityType, hero.Rarity, s.World.Affinity, false);
            return HeroStat(s.Data, s.Record.Leader, Attribute.Attack) * (1f + bonus);
        }

        // The leader's weapon reach in metres, as the client reads it (WeaponRange in centimetres, unevolved).
        private static float Reach(Session s)
        {
            var hero = LeaderHero(s);
            int range;
            if (hero == null || !hero.Attributes.TryGetValue(Attribute.WeaponRange, out range)) return 0f;
            return AttributeHelper.ApplyAttributeModifier(range, s.Data.Modifier(hero, 0, Attribute.WeaponRange), Attribute.WeaponRange) / 100f;
        }

        // A hit of the player on an item it fights: ItemStatusChanged with what was lost; the item turns on
        // the player and, at 0 health, dies.
        private static void Hit(Session s, Npc npc, float multiplier, int spellId)
        {
            var world = s.World;
            int amount = Math.Max(1, (int)Math.Round(PlayerDamageBase(s) * multiplier));
            npc.Health = Math.Max(0, npc.Health - amount);
            ToAll(s, world, EventCode.ItemStatusChanged, NpcKey(npc, Key.Status, Damage(s.AvatarId, ItemType.Avatar, amount, npc.Health, spellId)));
            if (npc.Health == 0)
            {
                Died(s, world, npc);
            }
            else if (npc.Kind == NpcKind.Enemy && npc.Aggro == null)
            {
                npc.Aggro = s;
                npc.NextAttack = DateTime.UtcNow.AddMilliseconds(EnemyAttackDelay(s.Server, world, npc));
            }
        }

        // What ItemStatusChanged carries for health lost: the kind of change, its source, how it landed,
        // the amount and the health left.
        private static Dictionary<object, object> Damage(int sourceId, ItemType sourceType, int amount, int health, int spellId)
        {
            var status = new Dictionary<object, object>
            {
                { ParameterKey.StatusChangeType, (byte)OperationResponseCode.ChangeHealthDecrease }, { ParameterKey.SourceActorId, sourceId },
                { ParameterKey.SourceItemType, (byte)sourceType }, { ParameterKey.CombatResult, (int)CombatResult.Normal }, { ParameterKey.Amount, amount },
                { (byte)ItemProperties.Health, health }
            };
            if (spellId != 0)
            {
                status[ParameterKey.SpellId] = spellId;
            }

            return status;
        }

        private static void Heal(Session s, Session healed, int amount, int spellId)
        {
            int gained = Math.Min(amount, healed.MaxHealth - healed.Health);
            healed.Health += gained;
            var status = new Dictionary<object, object>
            {
                { ParameterKey.StatusChangeType, (byte)OperationResponseCode.ChangeHealthIncreaseFromSpell }, { ParameterKey.Amount, gained },
                { ParameterKey.SpellId, spellId }, { (byte)ItemProperties.Health, healed.Health }
            };
            ToAll(s, healed.World, EventCode.ItemStatusChanged, Avatar(healed, Key.Status, status));
            PartyChanged(s, healed);
        }

        // The item died for everyone in the world; it counts toward its goal and takes its point of interest.
        private static void Died(Session s, World world, Npc npc)
        {
            npc.Aggro = null;
            world.Members.Where(x => x.Target == npc).ToList().ForEach(x => x.Target = null);
            world.Npcs.Remove(npc);
            ToAll(s, world, EventCode.ItemDied, NpcKey(npc));
            if (npc.PoiId != 0 && !world.Npcs.Any(x => x.PoiId == npc.PoiId))
            {
                RemovePoi(s, world, npc.PoiId);
            }

            var goal = world.Goals.FirstOrDefault(x => x.Id == npc.GoalId);
            if (goal != null)
            {
                Progress(s, world, goal, goal.Current + 1);
            }
        }

        // The goal's new count for everyone in the world; the last goal met completes the dungeon.
        private static void Progress(Session s, World world, WorldGoal goal, int current)
        {
            goal.Current = current;
            ToAll(s, world, EventCode.WorldGoalUpdated, P(Key.WorldGoalId, goal.Id, Key.Added, goal.Current));
            if (!world.Completed && world.Goals.All(x => x.Current >= x.Target))
            {
                Completed(s, world);
            }
        }

        private static void RemovePoi(Session s, World world, int poiId)
        {
            world.Pois.RemoveAll(x => x.Id == poiId);
            ToAll(s, world, EventCode.POIRemoved, P(Key.PointOfInterestId, poiId));
        }

        // Milliseconds until an enemy's next hit: between its attack delays, shortened for more players.
        private static int EnemyAttackDelay(Server server, World world, Npc npc)
        {
            int min = npc.Stats.Attributes[Attribute.MinAttackDelay];
            int max = npc.Stats.Attributes[Attribute.MaxAttackDelay];
            return (int)(Random.Next(min, Math.Max(min, max) + 1) * server.Data.Rpg.GetNpcAttackSpeedBonusForPlayerCount(world.Members.Count));
        }

        /// <summary>
        /// A goal of reaching a point is met once a living avatar is near it. Every enemy
        /// that was hit approaches the avatar that hit it and, once near, hits it on its attack delay; an
        /// avatar at 0 health dies. Called by the server's ticker under the store's lock.
        /// </summary>
        public static void Tick(Server server)
        {
            var now = DateTime.UtcNow;
            var worlds = server.Online.Values.Select(x => x.World).Where(x => x != null).Distinct().ToList();
            foreach (var world in worlds)
            {
                foreach (var goal in world.Goals.Where(x => x.Reach != null && x.Current < x.Target).ToList())
                {
                    if (world.Members.Any(x => !x.Dead && Distance(x.Position, goal.Reach.Position) <= ReachRadius))
                    {
                        Progress(null, world, goal, goal.Target);
                    }
                }

                foreach (var npc in world.Npcs.Where(x => x.Aggro != null).ToList())
                {
                    var target = npc.Aggro;
                    if (target.World != world || target.Dead)
                    {
                        npc.Aggro = null;
                        continue;
                    }

                    float distance = Distance(npc.Position, target.Position);
                    if (distance > EnemyReach)
                    {
                        Approach(server, world, npc, target, distance);
                    }
                    else if (now >= npc.NextAttack)
                    {
                        npc.NextAttack = now.AddMilliseconds(EnemyAttackDelay(server, world, npc));
                        HitBack(server, world, npc, target);
                    }
                }
            }
        }

        // One tick's run toward the avatar, stopping within reach; the world sees it move.
        private static void Approach(Server server, World world, Npc npc, Session target, float distance)
        {
            float step = Math.Min(server.Data.Rpg.RunSpeed * Server.TickMilliseconds / 1000f, distance - EnemyReach * 0.9f);
            var velocity = new float[3];
            for (int i = 0; i < 3; i += 2)
            {
                float direction = (target.Position[i] - npc.Position[i]) / distance;
                npc.Position[i] += direction * step;
                velocity[i] = direction * server.Data.Rpg.RunSpeed;
            }

            ToAll(null, world, EventCode.ItemMoved, NpcKey(npc, Key.Position, Packed(npc.Position), Key.YRotation, (byte)0, Key.Velocity, Compression.VelocityToShortArray(new SerializableVector3(velocity)),
                Key.ServerTimeInMilliSeconds, Environment.TickCount));
        }

        // An enemy's hit by ServerRpgStats' numbers: between its base damages, raised for more players and
        // lowered when the player's hero is strong against the stage's affinity.
        private static void HitBack(Server server, World world, Npc npc, Session target)
        {
            var rpg = server.Data.Rpg;
            int min = npc.Stats.Attributes[Attribute.MinBaseDamage];
            int max = npc.Stats.Attributes[Attribute.MaxBaseDamage];
            var hero = LeaderHero(target);
            float reduction = hero == null ? 0f : server.Data.Stats.CalculateDeckAffinityBonus(hero.AffinityType, hero.Rarity, world.Affinity, false) * rpg.DeckAffinityDamageReductionRatio;
            int amount = Math.Max(1, (int)Math.Round(Random.Next(min, Math.Max(min, max) + 1) * rpg.GetNpcDamageBonusForPlayerCount(world.Members.Count) * (1f - reduction)));
            target.Health = Math.Max(0, target.Health - amount);
            ToAll(null, world, EventCode.ItemAttacked, NpcKey(npc, Key.AnimationId, Environment.TickCount));
            ToAll(null, world, EventCode.ItemStatusChanged, Avatar(target, Key.Status, Damage(npc.Id, npc.Type, amount, target.Health, 0)));
            PartyChanged(null, target);
            if (target.Health == 0)
            {
                Kill(null, target);
            }
        }

        // The avatar dies: the player hears PlayerDied, the others see its item die; its enemies stop.
        private static void Kill(Session s, Session dead)
        {
            dead.Health = 0;
            dead.Dead = true;
            dead.Target = null;
            if (dead.World != null)
            {
                dead.World.Npcs.Where(x => x.Aggro == dead).ToList().ForEach(x => x.Aggro = null);
                Others(dead).ForEach(x => x.Event(EventCode.ItemDied, Avatar(dead)));
                PartyChanged(s, dead);
            }

            Tell(s, dead, EventCode.PlayerDied, P());
        }

        // The party members' health for the others in the dungeon.
        private static void PartyChanged(Session s, Session member)
        {
            if (member.World == null || member.World.Type != WorldType.Dungeon) return;
            var data = new Dictionary<object, object> { { (byte)0, member.AvatarId }, { (byte)1, member.Health }, { (byte)2, !member.Dead } };
            Others(member).ForEach(x => Tell(s, x, EventCode.PartyMemberChanged, P(Key.Parameters, data)));
        }

        // Back to life at full health, for a revive pack bought (DeathPanel buys it first); else it fails.
        private static OperationResponse Revive(Session s, Dictionary<byte, object> p)
        {
            if (s.World == null || !s.Dead || s.Record.RevivesBought < 1) return Fail(ReturnCode.InvalidOperation);
            s.Record.RevivesBought--;
            s.Dead = false;
            s.Health = s.MaxHealth;
            s.Revision++;
            ToAll(s, s.World, EventCode.ItemRevived, Avatar(s));
            ToAll(s, s.World, EventCode.ItemPropertiesSet, Avatar(s, Key.Revision, s.Revision, Key.ItemProperties, new Dictionary<object, object> { { (byte)ItemProperties.Health, s.Health } }));
            PartyChanged(s, s);
            return Ok();
        }

        private static float Distance(float[] a, float[] b)
        {
            float x = a[0] - b[0];
            float z = a[2] - b[2];
            return (float)Math.Sqrt(x * x + z * z);
        }

        #endregion

        #region Completing a dungeon

        // Each player in the world gets the run's event points (the deck power its enemies were made with)
        // and the block's run completed on the user's record, the reward tiers they cross, and
        // WorldGoalsComplete telling both.
        private static void Completed(Session s, World world)
        {
            world.Completed = true;
            foreach (var member in world.Members.ToList())
            {
                var user = member.Record.User;
                int points = world.DeckPower;
                int previous = user.EventPoints;
                int startRank = member.Store.UserRanking().IndexOf(member.Record) + 1;
                user.EventPoints += points;
                member.Record.BlocksCompleted.Add(world.BlockId);
                int endRank = member.Store.UserRanking().IndexOf(member.Record) + 1;
                var tiers = member.Data.Event.RewardBundles.OfType<EventTierRewardBundle>().ToList();
                var reached = tiers.Where(x => x.EventPointThreshold > previous && x.EventPointThreshold <= user.EventPoints).ToList();
                foreach (var tier in reached)
                {
                    tier.RewardItems.ForEach(x => Grant(s, member, x.ItemId, x.Quantity));
                    tier.RewardHeroes.ForEach(x => AddHero(member, x));
                }

                var bundles = reached.Select(x => new SerializableEventRewardBundle(x).Serialize()).ToArray();
                Tell(s, member, EventCode.EventPointsUpdated, P(Key.PointsEarned, user.EventPoints));
                Tell(s, member, EventCode.WorldGoalsComplete, P(Key.PlayerEventPointTotal, user.EventPoints, Key.PlayerPreviousEventPointTotal, previous, Key.EventPointsAwarded, points,
                    Key.StartingEventRank, startRank, Key.EndingEventRank, endRank, Key.PreviousEventRewardsTier, tiers.Count(x => x.EventPointThreshold <= previous), Key.ReceivedEventReward, bundles));
                Tell(s, member, EventCode.UserUpdated, P(Key.User, user.Serialize()));
            }
        }

        private static void Grant(Session s, Session to, int itemId, int count)
        {
            int held;
            to.Record.Inventory.TryGetValue(itemId, out held);
            to.Record.Inventory[itemId] = held + count;
            Tell(s, to, EventCode.InventoryItemAdded, Inventory(new[] { itemId }, new[] { count }));
        }

        #endregion

        #region Interacting and throwing

        // The townsperson offers its dialogue, the chest opens, the throwable is picked up.
        private static OperationResponse Interact(Session s, Dictionary<byte, object> p)
        {
            var npc = FindNpc(s, p);
            if (s.Dead || npc == null || !npc.Interactable || npc.Aggressive) return Fail(ReturnCode.InvalidOperation);
            switch (npc.Kind)
            {
                case NpcKind.Townsperson:
                    s.After(EventCode.InteractionList, NpcKey(npc, Key.InteractionTypes, new[] { (short)InteractionType.dialogue }, Key.InteractionIds, new[] { DialogueId },
                        Key.InteractionNames, new[] { DialogueKey }));
                    break;

                case NpcKind.Chest:
                    npc.Interactable = false;
                    NpcChanged(s, s.World, npc, new Dictionary<object, object> { { (byte)ItemProperties.Interactable, false } });
                    RemovePoi(s, s.World, npc.PoiId);
                    Grant(s, s, ChestItem, ChestItemCount);
                    break;

                case NpcKind.Throwable:
                    if (s.CarriedModel != 0) return Fail(ReturnCode.InvalidOperation);
                    s.CarriedModel = npc.ModelId;
                    s.World.Npcs.Remove(npc);
                    ToAll(s, s.World, EventCode.ItemDestroyed, NpcKey(npc));
                    Carried(s);
                    break;
            }

            return Ok();
        }

        // The dialogue of the townsperson's interaction: its text and the menu its button goes to (the map).
        private static OperationResponse RequestInteraction(Session s, Dictionary<byte, object> p)
        {
            var npc = FindNpc(s, p);
            if (npc == null || npc.Kind != NpcKind.Townsperson || Int(p, Key.ItemId) != DialogueId) return Fail(ReturnCode.InvalidOperation);
            return Ok(Key.ItemId, npc.Id, Key.ItemType, (byte)npc.Type, Key.InteractionTypes, (short)InteractionType.dialogue,
                Key.ItemProperties, new Dictionary<object, object> { { PropertyKey.Text, DialogueKey }, { PropertyKey.DialogueGotoMenu, 0 } });
        }

        // No reply when carrying: the throw flies to the position, lands and hits what is fought around it.
        private static OperationResponse ThrowItem(Session s, Dictionary<byte, object> p)
        {
            var position = Get<float[]>(p, Key.Position);
            if (s.Dead || s.World == null || s.CarriedModel == 0 || position == null || position.Length < 3) return Fail(ReturnCode.ErrorNotCarryingAnyItem);
            int model = s.CarriedModel;
            s.CarriedModel = 0;
            ToAll(s, s.World, EventCode.ItemThrown, Avatar(s, Key.ServerTimeInMilliSeconds, Environment.TickCount, Key.Speed, 1f, Key.Position, position));
            Carried(s);
            ToAll(s, s.World, EventCode.ThrowableLanded, P(Key.Position, position, Key.SpellId, model));
            s.World.Npcs.Where(x => x.Fought && x.Health > 0 && Distance(x.Position, position) <= ThrowRadius).ToList().ForEach(x => Hit(s, x, 1f, 0));
            return null;
        }

        // What the avatar carries, for everyone in the world.
        private static void Carried(Session s)
        {
            s.Revision++;
            ToAll(s, s.World, EventCode.ItemPropertiesSet, Avatar(s, Key.Revision, s.Revision, Key.ItemProperties, new Dictionary<object, object> { { (byte)ItemProperties.ThrowableModelGuid, s.CarriedModel } }));
        }

        #endregion
    }
}
