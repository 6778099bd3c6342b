/*
 * Serializable pair of float bonuses, one named main and one named support.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class AffinityBonuses
    {
        public float Main;
        public float Support;
    }
}
