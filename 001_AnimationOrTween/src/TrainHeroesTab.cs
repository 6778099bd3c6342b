/*
 * Keeps the preview, level label and train button in step with the hero in the slot, and sends the
 * level-up request. OnEnable subscribes to the slot's change event and to the two server answers,
 * then refreshes at once; OnDisable removes the same three handlers. Pressing the button shows a
 * wait spinner and calls Operations.LevelUpHero. Either answer hides the spinner: success
 * refreshes the view, and failure shows the return code in a message box.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// Train tab of the hero panel: levels up the hero dragged into the slot. The button is enabled only
/// while that hero is below its maximum level.
/// </summary>
public class TrainHeroesTab : MonoBehaviour
{
    [SerializeField]
    public HeroDragDropContainer heroSlot;
    [SerializeField]
    public UIButton trainButton;
    [SerializeField]
    public DeckItemPreview heroPreview;
    [SerializeField]
    private UILabel levelLabel;

    private void Awake()
    {
        EventDelegate.Set(trainButton.onClick, OnTrainButtonPressed);
    }

    private void OnEnable()
    {
        heroSlot.OnItemChanged += HandleOnItemChanged;
        GameController.Instance.Game.ServerEvents.LevelUpSuccess += OnLevelUpSuccess;
        GameController.Instance.Game.ServerEvents.LevelUpHeroFailed += OnLevelUpHeroFailed;
        // The slot may already hold a hero when the tab is shown, and no change event fires for
        // it, so the view is refreshed here.
        HandleOnItemChanged();
    }

    private void OnDisable()
    {
        heroSlot.OnItemChanged -= HandleOnItemChanged;
        GameController.Instance.Game.ServerEvents.LevelUpSuccess -= OnLevelUpSuccess;
        // Each subscription made in OnEnable is removed here, so repeated show and hide cycles
        // never add a handler twice.
        GameController.Instance.Game.ServerEvents.LevelUpHeroFailed -= OnLevelUpHeroFailed;

        // A hero left in the slot goes back to the hero list when the tab is hidden.
        heroSlot.ReturnContainedItemToReturnContainer();
    }

    /// <summary>Refreshes preview, level and button from the hero in the slot.</summary>
    public void HandleOnItemChanged()
    {
        string instanceId = heroSlot.GetContainedItemInstanceId();
        // No instance id, no hero for it, or no definition all lead to the empty state below, with
        // the button disabled.
        SerializableHero hero = string.IsNullOrEmpty(instanceId) ? null : GameController.Instance.UserInformation.GetHeroByInstanceId(instanceId);
        HeroDefinition heroDef = hero != null ? HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId) : null;
        if (heroDef == null)
        {
            heroPreview.ClearPanel();
            levelLabel.text = string.Empty;
            trainButton.isEnabled = false;
            return;
        }

        // The level is looked up from the hero's experience; for example, level 4 of 10 leaves the
        // button enabled, while 10 of 10 disables it.
        int level = LevelDefinitionController.Instance.GetDefinitionForExperience(hero.HeroExperience).Level;
        int maxLevel = heroDef.GetMaxLevel(RpgStatController.Instance.Stats);
        heroPreview.Init(heroDef);
        levelLabel.text = PriroRex.String("UI_LEVEL_LONG", PriroRex.Number(level), PriroRex.Number(maxLevel));
        trainButton.isEnabled = level < maxLevel;
    }

    public void OnTrainButtonPressed()
    {
        string instanceId = heroSlot.GetContainedItemInstanceId();
        // An empty slot sends nothing.
        if (string.IsNullOrEmpty(instanceId))
        {
            return;
        }

        // The spinner stays up until one of the two server handlers below hides it.
        GameController.Instance.UIManager.ShowWaitSpinner(null, WaitSpinnerReason.LevelUpHero, 10f, null);
        Operations.LevelUpHero(instanceId);
    }

    private void OnLevelUpSuccess(SerializableUser user, string heroInstanceId)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        // heroInstanceId is not checked; whatever hero is in the slot now is read again.
        HandleOnItemChanged();
    }

    private void OnLevelUpHeroFailed(ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        // The return code's enum name goes into the error text.
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_INVITE_ERROR_TITLE"), PriroRex.String("UI_ERROR_CODE", returnCode.ToString()), PriroRex.String("UI_OK"), null);
    }
}
