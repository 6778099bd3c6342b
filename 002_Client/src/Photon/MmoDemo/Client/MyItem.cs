using System.Collections.Generic;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// The local player's avatar. The client moves it itself (MoveAbsolute); the server tells it
    /// the hero played, its experience and its attributes.
    /// </summary>
    public class MyItem : Item
    {
        public MyItem(int id, byte type, Game game)
            : base(id, type, game)
        {
            this.Experience = new BroadcastingProperty<int, Item>(this);
            this.HeroDefinitionId = new BroadcastingProperty<int, MyItem>(this);
            this.PlayerAudioSet = new BroadcastingProperty<int, MyItem>(this);
            this.Attributes = new BroadcastingProperty<Dictionary<Attribute, int>, MyItem>(this);
        }

        public override bool IsMine
        {
            get { return true; }
        }

        public BroadcastingProperty<int, Item> Experience { get; private set; }

        public BroadcastingProperty<int, MyItem> HeroDefinitionId { get; private set; }

        /// <summary>
        /// The audio set of the hero played; the client sets it.
        /// </summary>
        public BroadcastingProperty<int, MyItem> PlayerAudioSet { get; private set; }

        public BroadcastingProperty<Dictionary<Attribute, int>, MyItem> Attributes { get; private set; }

        /// <summary>
        /// Places the avatar where the client moved it, stamped with the server time. False, and
        /// nothing moved, when the position is outside the current world's extents (or no world is
        /// entered).
        /// </summary>
        public bool MoveAbsolute(float[] position, float[] rotation, float[] velocity)
        {
            var world = this.Game.WorldData;
            if (world == null)
            {
                return false;
            }

            for (int i = 0; i < position.Length && i < world.MinExtent.Length; i++)
            {
                if (position[i] < world.MinExtent[i] || position[i] > world.MaxExtent[i])
                {
                    return false;
                }
            }

            this.SetPositions(position, rotation, velocity, this.Game.Peer.ServerTimeInMilliSeconds);
            return true;
        }
    }
}
