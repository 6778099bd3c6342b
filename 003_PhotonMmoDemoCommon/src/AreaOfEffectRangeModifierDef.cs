/*
 * Action effect holding a float range modifier for area effects, zero by default.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class AreaOfEffectRangeModifierDef : ActionEffect
    {
        public float RangeModifier = 0f;
    }
}
