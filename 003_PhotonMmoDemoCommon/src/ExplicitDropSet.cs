/*
 * Serializable drop set holding weighted explicit item drops, a difficulty, a minimum and maximum
 * item count, and a drop percentage. It can turn the drop list into a running-total weight table
 * for weighted picking. GenerateCumulativeWeights must run after the drop list is filled. Until
 * then CumulativeWeights is null and CumulativeWeight is 0. Calling it again rebuilds both from
 * the current list.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public class ExplicitDropSet
    {
        public ExplicitDropSet()
        {
            ExplicitWeightedItemDrops = new List<LootTableExplicitDrop>();
        }

        /// <summary>
        /// The constructor does not set these two fields, and their properties have no setters, so
        /// only GenerateCumulativeWeights writes them.
        /// </summary>
        List<LootTableExplicitDropCumulativeWeight> cumulativeWeights;
        int cumulativeWeight;

        private EventDifficulty _difficulty;
        private int _explicitMinNumItemsDropped;
        private int _explicitMaxNumItemsDropped;
        private float _explicitItemDropPercentage;
        private List<LootTableExplicitDrop> _explicitWeightedItemDrops;
        public EventDifficulty Difficulty
        {
            get { return _difficulty; }
            set { _difficulty = value; }
        }

        public int ExplicitMinNumItemsDropped
        {
            get { return _explicitMinNumItemsDropped; }
            set { _explicitMinNumItemsDropped = value; }
        }

        public int ExplicitMaxNumItemsDropped
        {
            get { return _explicitMaxNumItemsDropped; }
            set { _explicitMaxNumItemsDropped = value; }
        }

        public float ExplicitItemDropPercentage
        {
            get { return _explicitItemDropPercentage; }
            set { _explicitItemDropPercentage = value; }
        }

        // The items we can drop from.
        public List<LootTableExplicitDrop> ExplicitWeightedItemDrops
        {
            get { return _explicitWeightedItemDrops; }
            set { _explicitWeightedItemDrops = value; }
        }

        public List<LootTableExplicitDropCumulativeWeight> CumulativeWeights
        {
            get { return cumulativeWeights; }
        }
        public int CumulativeWeight
        {
            get { return cumulativeWeight; }
        }

        public void GenerateCumulativeWeights()
        {
            // The table's capacity is presized to the drop count. An empty drop list yields an
            // empty table and a total of 0.
            cumulativeWeights = new List<LootTableExplicitDropCumulativeWeight>(ExplicitWeightedItemDrops.Count);
            cumulativeWeight = 0;

            foreach (LootTableExplicitDrop explicitDrop in ExplicitWeightedItemDrops)
            {
                // Each entry stores the running sum including its own weight. For weights 3, 5, 2
                // the entries are 3, 8, 10 and the total is 10. Entries therefore ascend, and the
                // last one equals CumulativeWeight.
                cumulativeWeights.Add(new LootTableExplicitDropCumulativeWeight { explicitDrop = explicitDrop, cumulativeWeight = explicitDrop.Weight + cumulativeWeight });
                cumulativeWeight += explicitDrop.Weight;
            }
        }
    }
}
