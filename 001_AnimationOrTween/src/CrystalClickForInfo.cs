/*
 * Keeps the crystal definition handed over by its container and, on click, opens the crystal popup
 * for it; clicks before a definition is set do nothing.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

public class CrystalClickForInfo : MonoBehaviour
{
    private InventoryItemDefinition crystalDef;

    public void SetCrystalDef(InventoryItemDefinition crystalDef)
    {
        this.crystalDef = crystalDef;
    }

    public void OnClick()
    {
        if (crystalDef != null) {
            GameController.Instance.UIManager.ShowSummoningCrystalPopup(crystalDef);
        }
    }
}
