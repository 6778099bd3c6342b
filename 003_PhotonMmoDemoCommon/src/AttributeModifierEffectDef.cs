/*
 * Action effect that points at an attribute modifier set by id and is flagged as a debuff or not.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class AttributeModifierEffectDef : ActionEffect
    {
        public int AttributeModifierSetId = 0;
        public bool IsDebuff = false;
    }
}
