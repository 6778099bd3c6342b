/*
 * Extension method that maps each of the six Affinity cases to a one-letter code and throws for
 * any other value.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public static class AffinityUtils
    {
        public static string ToShortString(this Affinity affinity)
        {
            switch (affinity)
            {
                case Affinity.Dark: return "D";
                case Affinity.Light: return "L";
                case Affinity.Earth: return "E";
                case Affinity.Fire: return "F";
                case Affinity.Water: return "W";
                case Affinity.None: return "N";
                default:
                    // An integer cast to Affinity, or an enum member without a case, ends up here.
                    // A new affinity therefore needs its own case above.
                    throw new NotImplementedException("no short string for affinity " + affinity);
            }
        }
    }
}
