using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// An item of the world as this client knows it: its id and type byte, its last known position,
    /// and its properties, each a BroadcastingProperty that tells observers when the server changes
    /// it. The item is seen through the interest areas it is subscribed to; it is visible while at
    /// least one of them shows it.
    /// </summary>
    public abstract class Item
    {
        private readonly HashSet<byte> subscribedInterestAreas = new HashSet<byte>();
        private readonly HashSet<byte> visibleInterestAreas = new HashSet<byte>();
        private int equipmentRevision = -1;

        protected Item(int id, byte type, Game game)
        {
            this.Id = id;
            this.Type = type;
            this.Game = game;
            // No properties have arrived yet.
            this.PropertyRevision = -1;

            this.Health = new BroadcastingProperty<int, Item>(this);
            this.MaxHealth = new BroadcastingProperty<int, Item>(this);
            this.Text = new BroadcastingProperty<string, Item>(this);
            this.FlavorText = new BroadcastingProperty<string, Item>(this);
            this.Interactable = new BroadcastingProperty<bool, Item>(this);
            this.IsVisible = new BroadcastingProperty<bool, Item>(this);
            this.IsHidden = new BroadcastingProperty<bool, Item>(this);
            this.AffinityType = new BroadcastingProperty<Affinity, Item>(this);
            this.Appearance = new BroadcastingProperty<CharacterAppearance, Item>(this);
            this.ThrowableModelGuid = new BroadcastingProperty<int, Item>(this);
            this.CarriableModelGuid = new BroadcastingProperty<int, Item>(this);
            this.WeaponAnimType = new BroadcastingProperty<Weapon.AnimType, Item>(this);
            this.Scale = new BroadcastingProperty<float[], Item>(this);
            this.ModelId = new BroadcastingProperty<int, Item>(this);
            this.Equippables = new BroadcastingProperty<Dictionary<EquipmentSlot, Equippable>, Item>(this);
            this.Speeds = new BroadcastingProperty<float[], Item>(this);
            this.EnemyTier = new BroadcastingProperty<int, Item>(this);
            this.InteractionRange = new BroadcastingProperty<float, Item>(this);
            this.BoundsSize = new BroadcastingProperty<float[], Item>(this);
            this.FireCount = new BroadcastingProperty<int, Item>(this);
            this.InteractionCount = new BroadcastingProperty<int, Item>(this);
            this.AudioSet = new BroadcastingProperty<int, Item>(this);
            this.CooldownModifier = new BroadcastingProperty<float, Item>(this);
            this.ActiveAbilities = new BroadcastingProperty<Dictionary<AbilitySlot, int>, Item>(this);
            this.SpellInRangeRadius = new BroadcastingProperty<float, Item>(this);
            this.GuildName = new BroadcastingProperty<string, Item>(this);
            this.GuildId = new BroadcastingProperty<string, Item>(this);
            this.GuildStatus = new BroadcastingProperty<Guild.MemberStatus, Item>(this);
            this.GuildPrivacy = new BroadcastingProperty<Guild.Privacy, Item>(this);
            this.UsesSpawnTransition = new BroadcastingProperty<bool, Item>(this);
            this.Aggressive = new BroadcastingProperty<bool, Item>(this);
            this.SoftCurrencyAmount = new BroadcastingProperty<int, Item>(this);
        }

        /// <summary>
        /// Raised by SetPositions, after the new position, rotation, velocity and time are stored.
        /// </summary>
        public event Action<Item> Moved;

        public int Id { get; private set; }

        /// <summary>
        /// An ItemType value.
        /// </summary>
        public byte Type { get; private set; }

        public Game Game { get; private set; }

        /// <summary>
        /// True for the local player's own item.
        /// </summary>
        public abstract bool IsMine { get; }

        /// <summary>
        /// The revision of the properties held; -1 until the first properties arrive.
        /// </summary>
        public int PropertyRevision { get; set; }

        public float[] Position { get; private set; }

        public float[] Rotation { get; private set; }

        public float[] Velocity { get; private set; }

        /// <summary>
        /// The server time, in milliseconds, of the last position.
        /// </summary>
        public int CurrentTimeStamp { get; private set; }

        /// <summary>
        /// True once the item has a position.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// An item is friendly unless the server marks it aggressive.
        /// </summary>
        public bool Friendly
        {
            get { return !this.Aggressive.HasBeenSet || !this.Aggressive.Value; }
        }

        public BroadcastingProperty<int, Item> Health { get; private set; }
        public BroadcastingProperty<int, Item> MaxHealth { get; private set; }
        public BroadcastingProperty<string, Item> Text { get; private set; }
        public BroadcastingProperty<string, Item> FlavorText { get; private set; }
        public BroadcastingProperty<bool, Item> Interactable { get; private set; }

        /// <summary>
        /// Whether an interest area of this client shows the item; set by the interest-area calls.
        /// </summary>
        public BroadcastingProperty<bool, Item> IsVisible { get; private set; }
        public BroadcastingProperty<bool, Item> IsHidden { get; private set; }
        public BroadcastingProperty<Affinity, Item> AffinityType { get; private set; }
        public BroadcastingProperty<CharacterAppearance, Item> Appearance { get; private set; }
        public BroadcastingProperty<int, Item> ThrowableModelGuid { get; private set; }
        public BroadcastingProperty<int, Item> CarriableModelGuid { get; private set; }
        public BroadcastingProperty<Weapon.AnimType, Item> WeaponAnimType { get; private set; }
        public BroadcastingProperty<float[], Item> Scale { get; private set; }
        public BroadcastingProperty<int, Item> ModelId { get; private set; }

        /// <summary>
        /// Set by the listener when the item's equipment arrives (see SetEquipmentRevision).
        /// </summary>
        public BroadcastingProperty<Dictionary<EquipmentSlot, Equippable>, Item> Equippables { get; private set; }

        /// <summary>
        /// Ground speed at index 0, water speed at index 1.
        /// </summary>
        public BroadcastingProperty<float[], Item> Speeds { get; private set; }
        public BroadcastingProperty<int, Item> EnemyTier { get; private set; }
        public BroadcastingProperty<float, Item> InteractionRange { get; private set; }
        public BroadcastingProperty<float[], Item> BoundsSize { get; private set; }
        public BroadcastingProperty<int, Item> FireCount { get; private set; }
        public BroadcastingProperty<int, Item> InteractionCount { get; private set; }
        public BroadcastingProperty<int, Item> AudioSet { get; private set; }
        public BroadcastingProperty<float, Item> CooldownModifier { get; private set; }

        /// <summary>
        /// Spell ids by ability slot.
        /// </summary>
        public BroadcastingProperty<Dictionary<AbilitySlot, int>, Item> ActiveAbilities { get; private set; }
        public BroadcastingProperty<float, Item> SpellInRangeRadius { get; private set; }
        public BroadcastingProperty<string, Item> GuildName { get; private set; }
        public BroadcastingProperty<string, Item> GuildId { get; private set; }
        public BroadcastingProperty<Guild.MemberStatus, Item> GuildStatus { get; private set; }
        public BroadcastingProperty<Guild.Privacy, Item> GuildPrivacy { get; private set; }
        public BroadcastingProperty<bool, Item> UsesSpawnTransition { get; private set; }
        public BroadcastingProperty<bool, Item> Aggressive { get; private set; }
        public BroadcastingProperty<int, Item> SoftCurrencyAmount { get; private set; }

        /// <summary>
        /// Stores where the item is at serverTime (milliseconds) and raises Moved. The arrays are
        /// copied, as the caller may reuse them.
        /// </summary>
        public void SetPositions(float[] position, float[] rotation, float[] velocity, int serverTime)
        {
            this.Position = Copy(position);
            this.Rotation = Copy(rotation);
            this.Velocity = Copy(velocity);
            this.CurrentTimeStamp = serverTime;
            this.Initialized = true;
            var moved = this.Moved;
            if (moved != null)
            {
                moved(this);
            }
        }

        /// <summary>
        /// Asks the server for the item's properties, telling it the revision already held.
        /// </summary>
        public void GetProperties()
        {
            Operations.GetProperties(this.Id, this.Type, this.PropertyRevision == -1 ? (int?)null : this.PropertyRevision);
        }

        /// <summary>
        /// Asks the server for the item's equipment when its revision changes; the reply reaches
        /// the listener's OnEquipmentChanged.
        /// </summary>
        public void SetEquipmentRevision(int revision)
        {
            if (revision != this.equipmentRevision)
            {
                this.equipmentRevision = revision;
                Operations.GetEquipment(this);
            }
        }

        public void AddSubscribedInterestArea(byte interestAreaId)
        {
            this.subscribedInterestAreas.Add(interestAreaId);
        }

        /// <summary>
        /// False when the item was not subscribed to that interest area.
        /// </summary>
        public bool RemoveSubscribedInterestArea(byte interestAreaId)
        {
            return this.subscribedInterestAreas.Remove(interestAreaId);
        }

        public void AddVisibleInterestArea(byte interestAreaId)
        {
            this.visibleInterestAreas.Add(interestAreaId);
            this.IsVisible.Value = true;
        }

        public void RemoveVisibleInterestArea(byte interestAreaId)
        {
            this.visibleInterestAreas.Remove(interestAreaId);
            this.IsVisible.Value = this.visibleInterestAreas.Count > 0;
        }

        /// <summary>
        /// Shows the item in every interest area it is subscribed to, once its properties are known.
        /// </summary>
        public void MakeVisibleToSubscribedInterestAreas()
        {
            this.visibleInterestAreas.UnionWith(this.subscribedInterestAreas);
            this.IsVisible.Value = this.visibleInterestAreas.Count > 0;
        }

        /// <summary>
        /// Subscribed again at the revision held: the caller shows it again; the item needs nothing more.
        /// </summary>
        public virtual void OnResubscribed()
        {
        }

        private static float[] Copy(float[] values)
        {
            return values == null ? null : (float[])values.Clone();
        }
    }
}
