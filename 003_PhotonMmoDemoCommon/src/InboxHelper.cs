/*
 * Helpers for inbox messages: a type range check, turning received dictionaries into messages, and
 * pulling the first string payload from a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    public static class InboxHelper
    {
        public static bool IsValidMessageType(InboxMessageTypeEnum value)
        {
            // Only underlying values 1 through 8 pass; 0, negatives and 9 or more are rejected.
            return (int)value > 0 && (int)value < 9;
        }

        public static List<SerializableInboxMessage> DeserializeFromPhoton(Dictionary<object, object>[] dataArray)
        {
            // A null array yields an empty list rather than null.
            if (dataArray == null)
                return new List<SerializableInboxMessage>();

            var data = new List<SerializableInboxMessage>(dataArray.Length);
            for (int i = 0, n = dataArray.Length; i < n; ++i)
            {
                // Null entries are skipped, so the result can be shorter than the input array.
                if (dataArray[i] != null)
                    data.Add(new SerializableInboxMessage(dataArray[i]));
            }

            return data;
        }

        public static String GetFirstStringPayload(List<IPayload> data)
        {
            if (data == null || data.Count == 0)
                return null;

            // Returns the Data of the first StringPayload in order, or null when none is present.
            return data.
                Where(x => x is StringPayload).
                Select(x => ((StringPayload)x).Data).
                FirstOrDefault();
        }
    }
}
