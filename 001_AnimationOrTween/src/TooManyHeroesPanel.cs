/*
 * Handles the popup shown when the player has too many heroes to summon more. Each button closes
 * the panel, and Sell or Buy Slots then opens the hero deck panel in the matching mode. Every
 * choice is logged to analytics with the location passed to Init.
 */
using Photon.MmoDemo.Common;
using UnityEngine;
using Photon.MmoDemo.Client;
using EaseType = iTween.EaseType;

public class TooManyHeroesPanel : NGPanel
{
    #region private members

    /// <summary>
    /// Stays SummonPanel unless Init is called; SummonSlot passes GoldAlert.
    /// </summary>
    private TooManyHeroesLocation location = TooManyHeroesLocation.SummonPanel;
    private enum Choice
    {
        Sell,
        Slots,
        Cancel,
    }
    #endregion

    #region initialization / update

    public void Init(TooManyHeroesLocation fromLocation)
    {
        this.location = fromLocation;
    }

    #endregion

    #region button handlers
    public void OnSellHeroesClicked()
    {
        ClosePanel();

        GameController.Instance.UIManager.PushMenu<HeroDeckTeamPanel>(true).OnChangeStateToSell();

        LogAnalytics(Choice.Sell);
    }

    /// <summary>
    /// Logs the store-opened event as well as the choice event.
    /// </summary>
    public void OnBuySlotsClicked()
    {
        ClosePanel();
        GameController.Instance.UIManager.PushMenu<HeroDeckTeamPanel>(true).OnChangeStateToBuySlots();
        Analytics.LogEvent(AnalyticsEvents.HeroSlotStoreOpened, "Location", HeroSlotStoreOpenedLocation.Out_Of_Heroes_Popup.ToString());
        LogAnalytics(Choice.Slots);
    }

    public void OnBackClicked()
    {
        ClosePanel();
        LogAnalytics(Choice.Cancel);
    }

    #endregion button handlers

    #region core methods
    /// <summary>
    /// Every handler reports its choice through this method, paired with the stored location.
    /// </summary>
    private void LogAnalytics(Choice choice)
    {
        Analytics.LogEvent(AnalyticsEvents.TooManyHeroesOptionTapped, "Location", location.ToString(), "Choice", choice.ToString());
    }
    #endregion core methods
}
