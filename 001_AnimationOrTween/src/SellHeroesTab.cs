/*
 * Sells the heroes placed in a fixed set of slots and shows their combined sell value. Each slot
 * change recomputes the total from the user's hero data, and the sell button is enabled only while
 * the total is above zero. OnSellHeroes asks for confirmation when any slotted hero is Rare or
 * better. ExecuteSellHeroes then sends the instance ids and records analytics data for each hero,
 * and the success event shows the earnings, empties the slots and logs that data. Disabling the
 * tab hands any slotted heroes back to their return containers.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using CardRarity = Photon.MmoDemo.Common.HeroRarity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SellHeroesTab : MonoBehaviour
{
    [SerializeField]
    private HeroDragDropContainer[] slots;

    [SerializeField]
    private UILabel earningsLabel;

    [SerializeField]
    private UIButton sellButton;

    /// <summary>
    /// ExecuteSellHeroes fills this list and HandleSellHeroSuccess reads it, so it always describes
    /// the last sale sent to the server.
    /// </summary>
    private List<HeroSoldContainer> analyticsHeroesSold = new List<HeroSoldContainer>();

    private void OnEnable()
    {
        // Computes the total before subscribing, so the label is correct even if no slot ever
        // changes.
        UpdateSellForAmount();

        for (int i = 0; i < slots.Length; i++)
        {
            HeroDragDropContainer containerDragTarget = slots[i];
            containerDragTarget.OnItemChanged += UpdateSellForAmount;
        }

        GameController.Instance.Game.ServerEvents.SellHeroSuccess += HandleSellHeroSuccess;
        GameController.Instance.Game.ServerEvents.SellHeroError += HandleSellHeroError;
    }

    private void OnDisable()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            HeroDragDropContainer containerDragTarget = slots[i];
            containerDragTarget.OnItemChanged -= UpdateSellForAmount;
        }

        GameController.Instance.Game.ServerEvents.SellHeroSuccess -= HandleSellHeroSuccess;
        GameController.Instance.Game.ServerEvents.SellHeroError -= HandleSellHeroError;

        // Runs after the handlers are removed, so any OnItemChanged raised while heroes are handed
        // back does not reach UpdateSellForAmount.
        for (int i = 0; i < slots.Length; i++)
        {
            HeroDragDropContainer dragTarget = slots[i];
            dragTarget.ReturnContainedItemToReturnContainer();
        }
    }

    void HandleSellHeroError(ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        // Only BadParameter and InvalidAction show a message. Any other code just hides the
        // spinner.
        if (returnCode == ReturnCode.BadParameter)
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SELL_HEROES_ERROR_TITLE"),
                    PriroRex.String("UI_SELL_HEROES_ERROR_MSG_INDEX"),
                    PriroRex.String("UI_OK"), null);
        }
        else if (returnCode == Photon.MmoDemo.Common.ReturnCode.InvalidAction)
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SELL_HEROES_ERROR_TITLE"),
                    PriroRex.String("UI_SELL_HEROES_ERROR_MSG_DECK"),
                    PriroRex.String("UI_OK"), null);
        }
    }

    void HandleSellHeroSuccess(SellHeroEventArgs eventArgs)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        var totalGoldSold = eventArgs.totalSellAmount;

        // The popup lists a single PremiumItem that has a fixed item id and the server's total as
        // its quantity.
        var reward = new PremiumItem { ItemId = 1520398722, Quantity = totalGoldSold };
        GameController.Instance.UIManager.ShowItemsPurchasedPopup(new List<PremiumItem>() { reward }, null);

        // The slots are cleared rather than handed back, because their heroes were sold.
        for (int i = 0; i < slots.Length; ++i)
        {
            HeroDragDropContainer dragTarget = slots[i];
            dragTarget.ClearContainedItem();
        }

        // Logs one HeroSold event for each hero recorded in ExecuteSellHeroes.
        analyticsHeroesSold.ForEach(x =>
                Analytics.LogEvent(AnalyticsEvents.HeroSold,
                    "HeroId", x.heroId.ToString(),
                    "SellValue", x.sellValue.ToString(),
                    "Level", x.level.ToString()
                )
            );
    }

    int GetSellValueForInstanceId(string heroInstanceId)
    {
        SerializableUser user = GameController.Instance.UserInformation;
        SerializableHero hero = user.GetHeroByInstanceId(heroInstanceId);
        // A hero that cannot be found is worth 0, so it adds nothing to the total.
        if (hero == null)
        {
            return 0;
        }

        HeroDefinition heroDefinition = HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId);
        LevelDefinition levelDefinition = LevelDefinitionController.Instance.GetDefinitionForExperience(hero.HeroExperience);
        // This is the experience still needed to finish the current level. For example, start 100,
        // span 50 and experience 120 give 50 - (120 - 100) = 30; the sell value comes from the
        // rarity and this amount.
        var leftoverXP = levelDefinition.ExperienceSpan - (hero.HeroExperience - levelDefinition.StartExperience);
        return RpgStatController.Instance.Stats.GetSellValue(heroDefinition.Rarity, leftoverXP);
    }

    void UpdateSellForAmount()
    {
        int sellTotal = GetSellForAmount();
        earningsLabel.text = PriroRex.String("UI_SELLHEROFOR", PriroRex.Number(sellTotal));

        if (sellButton != null)
        {
            // A total of 0, as when all slots are empty, disables selling. The button itself may
            // be unassigned.
            sellButton.isEnabled = sellTotal > 0;
        }
    }

    int GetSellForAmount()
    {
        int sellTotal = 0;
        for (int i = 0; i < slots.Length; ++i)
        {
            HeroDragDropContainer dragTarget = slots[i];
            sellTotal += GetSellValueForInstanceId(dragTarget.GetContainedItemInstanceId());
        }

        return sellTotal;
    }

    public void OnSellHeroes()
    {
        var user = GameController.Instance.UserInformation;

        var numSlots = slots.Length;
        var isRareOrBetter = false;

        for (var i = 0; i < numSlots; ++i)
        {
            var dragTarget = slots[i];
            var containedInstanceId = dragTarget.GetContainedItemInstanceId();

            if (string.IsNullOrEmpty(containedInstanceId))
            {
                continue;
            }

            var containedHero = user.GetHeroByInstanceId(containedInstanceId);
            if (containedHero == null)
            {
                continue;
            }

            var def = HeroDefinitionController.Instance.FindById(containedHero.HeroDefinitionId);
            // Depends on the order of the HeroRarity values: any rarity not below Rare triggers
            // the confirmation. Heroes with no definition are skipped.
            if (def == null || def.Rarity < CardRarity.Rare)
            {
                continue;
            }

            isRareOrBetter = true;
            // One rare hero is enough, so the scan stops here.
            break;
        }

        if (isRareOrBetter)
        {
            // Yes runs ExecuteSellHeroes. No and the back button do nothing.
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_ConfirmSellHeroTitle"), PriroRex.String("UI_ConfirmSellHero"), PriroRex.String("UI_Yes"), ExecuteSellHeroes, PriroRex.String("UI_NO"), null, MessageBox.BackButtonEnum.ButtonTwo);
        }
        else
        {
            ExecuteSellHeroes();
        }
    }

    void ExecuteSellHeroes()
    {
        analyticsHeroesSold.Clear();

        var pendingInstanceIds = new List<string>();
        var user = GameController.Instance.UserInformation;

        for (var i = 0; i < slots.Length; ++i)
        {
            var dragTarget = slots[i];
            var containedInstanceId = dragTarget.GetContainedItemInstanceId();

            if (!string.IsNullOrEmpty(containedInstanceId))
            {
                // An id goes into the request even when its hero is missing locally; only that
                // hero's analytics entry is skipped.
                pendingInstanceIds.Add(containedInstanceId);

                var containedHero = user.GetHeroByInstanceId(containedInstanceId);
                if (containedHero == null)
                {
                    continue;
                }

                var levelDefinition = LevelDefinitionController.Instance.GetDefinitionForExperience(containedHero.HeroExperience);
                // A level of -1 marks a hero whose experience maps to no level definition.
                var heroLevel = levelDefinition != null ? levelDefinition.Level : -1;

                analyticsHeroesSold.Add(new HeroSoldContainer
                {
                    heroId = containedHero.HeroDefinitionId,
                    sellValue = GetSellValueForInstanceId(dragTarget.GetContainedItemInstanceId()),
                    level = heroLevel
                });
            }
        }

        // HandleSellHeroSuccess or HandleSellHeroError hides this spinner again.
        GameController.Instance.UIManager.ShowWaitSpinner(null, WaitSpinnerReason.SellHero, 10f, null);

        Operations.SellHeroes(pendingInstanceIds.ToArray());
    }
}
