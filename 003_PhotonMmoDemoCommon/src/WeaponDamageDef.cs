using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class WeaponDamageDef : ActionEffect
    {
        /// <summary>
        /// Multiplies the weapon's damage; 1 leaves it unchanged.
        /// </summary>
        public float DamageMultiplier = 1;
    }
}
