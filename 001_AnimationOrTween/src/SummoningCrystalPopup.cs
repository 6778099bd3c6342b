/*
 * Fills an info popup for one summoning crystal: its icon, localized name and description, its
 * summon time, and the premium cost of rushing it. The rush cost is the summon time in seconds
 * divided by the quality's seconds-per-ruby rate, rounded up. The OK button hides the panel.
 */
using System;
using UnityEngine;

public class SummoningCrystalPopup : NGPanel
{
    #region Serialized Fields

    [SerializeField] private UISprite crystalIcon;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel messageLabel;
    [SerializeField] private UILabel summonTimeLabel;
    [SerializeField] private UILabel rushCostLabel;

    #endregion

    #region Private fields

    private SummonHeroesPanel parentPanel;

    #endregion

    #region NGUITools

    public void Init(Photon.MmoDemo.Common.InventoryItemDefinition crystalDef)
    {
        // A null definition throws rather than leaving the labels half filled.
        if (crystalDef == null) throw new ArgumentNullException("crystalDef");

        var descriptionKey = CrystalInfoHelper.BuildDescriptionStringKey(crystalDef);

        crystalIcon.spriteName = Util.GetSpriteNameForItemDef(crystalDef);
        titleLabel.text = PriroRex.String(crystalDef.DisplayName);
        messageLabel.text = PriroRex.String(descriptionKey);

        var secondsPerRubyCost = Util.GetSecondsPerRubyCostForCrystalQuality(crystalDef.Quality);
        var summonTime = Util.GetCrystalSummonTimeMinutes(crystalDef);
        // Example: a 30-minute summon at 120 seconds per ruby costs 1800 / 120 = 15; at 700
        // seconds per ruby, 2.57 rounds up to 3.
        var rushCost = Mathf.CeilToInt(summonTime * 60f / secondsPerRubyCost);

        rushCostLabel.text = PriroRex.String("UI_RUSHCOST", PriroRex.Number(rushCost));
        summonTimeLabel.text = PriroRex.String("UI_SUMMONTIME", CrystalInfoHelper.GetSummonTimeString(summonTime));
    }

    #endregion NGUITools

    #region Event Handlers

    public void OnOkButtonPressed()
    {
        Visible = false;
    }

    #endregion
}
