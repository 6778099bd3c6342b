/*
 * Lists the crystal summon quality levels, each tied by XmlEnum to its numeric value as a string,
 * so XML serialization writes numbers rather than member names.
 */
using System;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public enum CrystalSummonQuality
    {
        /// <summary>
        /// Tutorial is written to XML as "-1", not as "Tutorial".
        /// </summary>
        [System.Xml.Serialization.XmlEnum("-1")]
        Tutorial = -1,
        [System.Xml.Serialization.XmlEnum("0")]
        Dull = 0,
        [System.Xml.Serialization.XmlEnum("1")]
        Normal = 1,
        [System.Xml.Serialization.XmlEnum("2")]
        Shiny = 2,
        [System.Xml.Serialization.XmlEnum("3")]
        Common = 3,
        /// <summary>
        /// At -2, NOT_SET lies below every real quality (-1 to 3).
        /// </summary>
        [System.Xml.Serialization.XmlEnum("-2")]
        NOT_SET = -2,
        /// <summary>
        /// Second names: Rare is Shiny, FirstTime is the tutorial crystal, None is NOT_SET.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("2")]
        Rare = Shiny,
        /// <summary>
        /// Each alias carries the same XmlEnum string as its original.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("-1")]
        FirstTime = Tutorial,
        [System.Xml.Serialization.XmlEnum("-2")]
        None = NOT_SET,
    }
}
