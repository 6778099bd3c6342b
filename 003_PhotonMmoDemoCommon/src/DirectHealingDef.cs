/*
 * Serializable ActionEffect carrying one float multiplier, which defaults to 1.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class DirectHealingDef : ActionEffect
    {
        public float ValueMultiplier = 1f;
    }
}
