/*
 * Serializable record that pairs one event id with a list of attribute modifier set ids. The
 * constructor starts the id at 0 and the list empty.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public class EventAttributeModifiers
    {
        private int _eventId;
        private List<int> _attributeModifierSetIds;

        public EventAttributeModifiers()
        {
            EventId = 0;
            AttributeModifierSetIds = new List<int>();
        }

        public int EventId
        {
            get { return _eventId; }
            set { _eventId = value; }
        }

        /// <summary>
        /// The setter stores whatever list it is given with no null check, so the list is non-null
        /// only until a caller replaces it.
        /// </summary>
        public List<int> AttributeModifierSetIds
        {
            get { return _attributeModifierSetIds; }
            set { _attributeModifierSetIds = value; }
        }
    }
}
