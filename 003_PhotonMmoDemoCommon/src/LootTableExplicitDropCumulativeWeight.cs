namespace Photon.MmoDemo.Common
{
    public class LootTableExplicitDropCumulativeWeight
    {
        public LootTableExplicitDrop explicitDrop; // Explicit drop
        /// <summary>
        /// For example, with weights 2, 5 and 3 the values are 2, 7 and 10, so a roll in [0, 10)
        /// selects the first entry whose total is above the roll.
        /// </summary>
        public int cumulativeWeight; // Cumulative weight for this drop (explicit weight + weight of all preceeding elements)
        public InventoryItemDefinition itemDef; // Cached ItemDefinition
    }
}
