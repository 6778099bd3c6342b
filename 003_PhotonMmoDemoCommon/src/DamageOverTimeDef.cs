using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The DoT scales the originating hero's damage by DamagePerTickMultiplier once every Interval
    /// milliseconds.
    /// </summary>
    [Serializable]
    public class DamageOverTimeDef : ActionEffect
    {
        /// <summary>
        /// Interval in milliseconds between damage ticks
        /// </summary>
        public int Interval = 1000;

        /// <summary>
        /// percent of damage that the hero that originally started the effect did this DoT does per interval
        /// </summary>
        public float DamagePerTickMultiplier = 1f;
    }
}
