/*
 * Shows the login bonus panel. It builds a list of daily bonus items from the server data and
 * highlights those already reached by the daily login count. It lists the awarded items with
 * quantities and pauses the message box stack until Continue is pressed.
 */
using System;
using ExitGames.Logging;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Common.Ui;
using UnityEngine;
using Gen;
using System.Collections.Generic;
using System.Linq;

public class LogInBonusPanel : NGPanel
{
    [SerializeField]
    private UIGrid dailyBonusList;

    [SerializeField]
    private UIScrollView dailyScrollView;

    [SerializeField]
    private UILabel dailyCountLabel;

    [SerializeField]
    private GameObject logInBonusItemPrefab;

    [SerializeField]
    private UILabel receivedLabel;

    /// <summary>
    /// dailyBonuses must be a list of dictionaries, since the cast throws otherwise. awardedItemIds
    /// and awardedItemQuantities are read as parallel lists by index, so the quantity list must be
    /// at least as long as the id list.
    /// </summary>
    public void InitializePanel(LogInBonusData data)
    {
        var dailyList = from x in (List<Dictionary<object, object>>)data.dailyBonuses select new LogInBonusDefinition(x);
        PopulateList(dailyBonusList, dailyScrollView, data.dailyCount, dailyList);

        dailyCountLabel.text = PriroRex.String("UI_DayValue",new string[]{ PriroRex.Number(data.dailyCount)});

        string awardsList = string.Empty;

        for (int i = 0; i < data.awardedItemIds.Count; i++)
        {

            var item = InventoryItemDefinitionController.Instance.FindById(data.awardedItemIds[i]);
            var quantity = data.awardedItemQuantities[i];

            var nameQuantity = PriroRex.String("UI_Name_Quantity", new string[] { Util.GetLocalizedName(item), PriroRex.Number(quantity) });

            // The item names and quantities are joined into one string that fills the "you got"
            // label.
            Util.AddToStringList(ref awardsList, nameQuantity);
        }

        receivedLabel.text = PriroRex.String("UI_You_Got",new string[]{ awardsList });



        // inactivate all the rest of the bonus messageboxes
        MessageBox.StackPaused = true;
    }

    /// <summary>
    /// Clears the grid, adds one item per bonus definition and turns on those whose required logins
    /// the count has reached. For example, with a count of 3, the items needing 1, 2 and 3 logins
    /// are on and later ones keep the prefab's state.
    /// </summary>
    private void PopulateList(UIGrid grid, UIScrollView scrollView, int highlightCount, IEnumerable<LogInBonusDefinition> bonusList)
    {
        scrollView.ResetPosition();
        Util.DestroyAndDetachAllChildren(grid.gameObject);

        foreach(var def in bonusList)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, logInBonusItemPrefab);
            LogInBonusItem logInBonusItem = go.gameObject.GetComponent<LogInBonusItem>();

            logInBonusItem.Initialize(def);

            if(highlightCount >= def.RequiredLogIns) {
              logInBonusItem.SetToggle(true);
            }

        }

        // The scroll position is reset again after the children change, and the scroll bar and
        // grid layout are refreshed for the new contents.
        scrollView.ResetPosition();
        DelayedUpdateScrollBar(scrollView);
        grid.repositionNow = true;
    }

    public void OnContinueButtonClicked()
    {
        // The message boxes held back while the bonus showed come now.
        MessageBox.StackPaused = false;
        ClosePanel();
    }
}
