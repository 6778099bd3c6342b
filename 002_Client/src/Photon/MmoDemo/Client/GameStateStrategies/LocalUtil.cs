/*
 * Holds small extension helpers for reading typed values out of Photon's untyped collections.
 */
namespace Photon.MmoDemo.Client.GameStateStrategies
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Photon.MmoDemo.Common;

    internal static class LocalUtil
    {
        /// <summary>
        /// Cast throws InvalidCastException if any element is not a T.
        /// </summary>
        public static List<T> ToList<T>(this ArrayList arrayList)
        {
            return arrayList.Cast<T>().ToList();
        }

        /// <summary>
        /// Returns default(T) if the key is missing or the boxed value is not exactly a T; for
        /// example, a boxed long read as int gives 0.
        /// </summary>
        public static T GetTypedValueOrDefault<T>(this Dictionary<byte, object> dict, ParameterCode key)
        {
            object value;
            if (dict.TryGetValue((byte)key, out value))
            {
                if (value is T)
                {
                    return (T)value;
                }

                return default(T);
            }

            return default(T);
        }
    }
}
