using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A hero's passive spell: constant (an aura while IsConstant) or proc'd by ProcEvent at
    /// ProcRate, on TargetingType's targets. Times are in milliseconds.
    /// </summary>
    [Serializable]
    public sealed class PassiveSpellDefinition : ActionDefinition
    {
        public PassiveSpellDefinition()
        {
            SpellCastComponents = new List<SpellCastComponent>();
        }

        public int NGIconGuid { get; set; }

        public bool IsConstant { get; set; }

        public int CooldownMs { get; set; }

        public int DelayMs { get; set; }

        public PassiveTargetingType TargetingType { get; set; }

        /// <summary>
        /// Reach of a PartyRange passive.
        /// </summary>
        public float PartyRange { get; set; }

        /// <summary>
        /// Chance from 0 to 1 that ProcEvent triggers the spell.
        /// </summary>
        public float ProcRate { get; set; }

        public ProcEvent ProcEvent { get; set; }

        public ProcOrigin ProcOrigin { get; set; }

        public List<SpellCastComponent> SpellCastComponents { get; set; }
    }
}
