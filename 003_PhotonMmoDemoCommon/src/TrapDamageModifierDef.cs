using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class TrapDamageModifierDef : ActionEffect
    {
        /// <summary>
        /// Multiplies the damage that traps deal; 1 leaves it unchanged.
        /// </summary>
        public float TrapDamageModifier = 1;
    }
}
