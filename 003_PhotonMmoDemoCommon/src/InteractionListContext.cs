/*
 * Holds interaction entries as three parallel lists, one each for type, id and name, kept aligned
 * by index.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    public class InteractionListContext
    {
        public InteractionListContext()
        {
            InteractionTypes = new List<short>();
            InteractionIds = new List<int>();
            InteractionNames = new List<string>();
        }

        public List<short> InteractionTypes { get; private set; }
        public List<int> InteractionIds { get; private set; }
        public List<string> InteractionNames { get; private set; }

        /// <summary>
        /// Checks only the type list; it relies on the three lists growing together.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return InteractionTypes.Count > 0;
            }   
        }

        /// <summary>
        /// Appends to all three lists at the same index; the type is stored as its short value.
        /// Adding to a list directly through its getter would break the alignment.
        /// </summary>
        public void AddInteractionItem(InteractionType type, int id, string name)
        {
            InteractionTypes.Add((short)type);
            InteractionIds.Add(id);
            InteractionNames.Add(name);
        }
    }
}
