/*
 * Serializable action effect holding a float speed modifier that defaults to 1.
 */
namespace Photon.MmoDemo.Common
{
    using System;

    [Serializable]
    public class SpeedModifierDef : ActionEffect
    {
        public float SpeedModifier = 1;
    }
}
