using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class PullDef : ActionEffect
    {
        /// <summary>
        /// How far the target is pulled toward the caster.
        /// </summary>
        public float Distance = 3;
    }
}
