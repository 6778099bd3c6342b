using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Direct damage effect (melee, projectiles, traps)
    /// </summary>
    [Serializable]
    public class DirectDamageDef : ActionEffect
    {
        public float DamageMultiplier = 1f;
    }
}
