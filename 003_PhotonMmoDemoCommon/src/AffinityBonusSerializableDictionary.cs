/*
 * Sealed, concrete form of SerializableDictionary that maps int keys to AffinityBonuses.
 */
using System;
using System.Runtime.Serialization;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class AffinityBonusSerializableDictionary : SerializableDictionary<int, AffinityBonuses>
    {
        public AffinityBonusSerializableDictionary()
            : base()
        { }

        /// <summary>
        /// Uses the signature that runtime serialization calls to rebuild an object, and passes
        /// everything straight to the base.
        /// </summary>
        public AffinityBonusSerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
