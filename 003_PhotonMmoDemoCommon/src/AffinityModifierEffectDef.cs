/*
 * Action effect carrying one float affinity modifier, zero by default.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class AffinityModifierEffectDef : ActionEffect
    {
        public float AffinityModifier = 0.0f;
    }
}
