using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Two strengths added by the shield: one scaled from the originating hero, one fixed.
    /// </summary>
    [Serializable]
    public class DamageShieldDef : ActionEffect
    {
        // % max absorption of hero that started this effect
        public float ShieldStrengthMultiplier = 0f;
        // % damage reduction baked in directly
        public int ShieldStrength = 0;
    }
}
