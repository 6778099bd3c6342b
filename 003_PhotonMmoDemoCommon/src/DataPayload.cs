/*
 * Wraps one value of type R as a payload that round-trips through an object-keyed dictionary:
 * Serialize stores the value under "Data" with R's type name under "Type", and the dictionary
 * constructor reads "Data" back.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    public class DataPayload<R> : IPayload
    {
        public static readonly string classTypeToString = typeof(R).ToString();
        public R Data
        {
            get;
            private set;
        }

        public DataPayload(R newData)
        {
            Data = newData;
        }

        public DataPayload(Dictionary<object,object> data)
        {
            // A missing "Data" key yields default(R); a value of another type makes the cast
            // throw.
            Data = data.ContainsKey("Data") ? (R)data["Data"] : default(R);
        }

        public Dictionary<object,object> Serialize()
        {
            return new Dictionary<object, object>(2) 
            {
                {"Type", classTypeToString},
                {"Data" , Data}
            };
        }
    }
}
