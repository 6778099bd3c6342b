using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The stats of an NPC, which ServerRpgStats fills from its deck power.
    /// </summary>
    public class NpcDefinition
    {
        public NpcDefinition()
        {
            AIParams = new Dictionary<AIParameter, float>();
            Attributes = new AttributeSerializableDictionary();
        }

        public Dictionary<AIParameter, float> AIParams { get; set; }

        public AttributeSerializableDictionary Attributes { get; set; }

        public int DeckPower { get; set; }

        public float AggroRange { get; set; }

        public float RunSpeed { get; set; }

        public float WalkSpeed { get; set; }
    }
}
