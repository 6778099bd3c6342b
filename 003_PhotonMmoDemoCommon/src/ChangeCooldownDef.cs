/*
 * Action effect with a float cooldown modifier that defaults to 1.0.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class ChangeCooldownDef : ActionEffect
    {
        public float CooldownModifier = 1.0f;
    }
}
