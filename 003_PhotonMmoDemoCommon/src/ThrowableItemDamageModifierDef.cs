using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class ThrowableItemDamageModifierDef : ActionEffect
    {
        /// <summary>
        /// Multiplies the damage that thrown items deal; 1 leaves it unchanged.
        /// </summary>
        public float ThrowableItemDamageModifier = 1;
    }
}
