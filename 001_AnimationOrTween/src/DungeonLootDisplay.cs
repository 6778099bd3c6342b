/*
 * Keeps running totals of the crystals, gold and rubies dropped as loot, listening to the server's
 * LootDropped event from Start to OnDestroy. Each drop's item definition is looked up by id, and
 * its quantity is added to the matching total, whose setter rewrites that total's label at once.
 * Baubles are ignored, drops with no definition change nothing, and other types only log a
 * warning.
 */
using System;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class DungeonLootDisplay : MonoBehaviour
{
    [SerializeField]
    private UILabel currentCrystalCountLabel;

    [SerializeField]
    private UILabel currentGoldCountLabel;

    [SerializeField]
    private UILabel currentRubyCountLabel;

    /// <summary>
    /// The counts start at zero for each instance, and the private setters leave OnLootDropped as
    /// the only code here that changes them.
    /// </summary>
    private int _currentCrystalCount = 0;
    /// <summary>
    /// Writing through the property, not the backing field, is what keeps the label in step with
    /// the count.
    /// </summary>
    public int currentCrystalCount
    {
        get { return this._currentCrystalCount; }
        private set
        {
            this._currentCrystalCount = value;
            this.currentCrystalCountLabel.text = PriroRex.Number(this._currentCrystalCount);
        }
    }

    private int _currentGoldCount = 0;
    public int currentGoldCount
    {
        get { return this._currentGoldCount; }
        private set
        {
            this._currentGoldCount = value;
            this.currentGoldCountLabel.text = PriroRex.Number(this._currentGoldCount);
        }
    }

    private int _currentRubyCount = 0;
    public int currentRubyCount
    {
        get { return this._currentRubyCount; }
        private set
        {
            this._currentRubyCount = value;
            this.currentRubyCountLabel.text = PriroRex.Number(this._currentRubyCount);
        }
    }

    void Start()
    {
        GameController.Instance.Game.ServerEvents.LootDropped += OnLootDropped;
    }

    void OnDestroy()
    {
        GameController.Instance.Game.ServerEvents.LootDropped -= OnLootDropped;
    }

    void OnLootDropped(LootDroppedEventArgs args)
    {
        InventoryItemDefinition itemDef = InventoryItemDefinitionController.Instance.FindById(args.itemDefId);
        if (itemDef == null)
        {
            return;
        }

        // Quantities are added as given, so a negative quantity lowers the total.
        switch (itemDef.Type)
        {
            case InventoryItemType.Ruby:
                currentRubyCount += args.quantity;
                break;
            case InventoryItemType.Gold:
                currentGoldCount += args.quantity;
                break;
            case InventoryItemType.Crystal:
                currentCrystalCount += args.quantity;
                break;
            case InventoryItemType.Bauble:
                break;
            default:
                Debug.LogWarning("Unhandled item type " + itemDef.Type);
                break;
        }
    }
}
