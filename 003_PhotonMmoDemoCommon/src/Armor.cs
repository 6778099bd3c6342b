/*
 * Equippable armor piece that records which armor set it belongs to, zero by default.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class Armor : Equippable
    {
        public Armor()
        {
            ArmorSetId = 0;
        }
        public int ArmorSetId { get; set; }
    }
}
