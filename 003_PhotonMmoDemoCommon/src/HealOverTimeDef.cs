/*
 * Heal-over-time effect settings: a tick interval, 1000 by default, and a per-tick health
 * multiplier of 1.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public class HealOverTimeDef : ActionEffect
    {
        public int Interval = 1000;
        public float HealthPerTickMultiplier = 1;

        public HealOverTimeDef() { }
    }
}
