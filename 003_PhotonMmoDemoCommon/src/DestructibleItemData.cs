using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Defaults: definition id 0 and an empty, non-null blocker list.
    /// </summary>
    public class DestructibleItemData : EntityData
    {
        public DestructibleItemData()
        {
            DestructibleDefinitionId = 0;
            BlockerIds = new List<int>();
        }

        /// <summary>
        /// Destructible Item Definition ID number
        /// </summary>
        public int DestructibleDefinitionId { get; set; } 

        /// <summary>
        /// EntityIDs of non-destructible blockers that we should delete if this item is destructed.
        /// </summary>
        public List<int> BlockerIds { get; set; }
    }
}
