/*
 * Lets the player evolve a hero by dropping it and a matching feeder hero into two slots. Every
 * slot change re-validates the pair, updates the message label and enables or disables the button.
 * Pressing the button asks for confirmation, records the evolving hero's id and sends the evolve
 * request. Success logs analytics, empties both slots and plays the evolution fanfare, which
 * returns to the team panel in its evolve state. Failure shows the error code.
 * evolvedHeroInstanceId links the request to its reply and is cleared after either outcome.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class EvolveHeroesTab : MonoBehaviour
{
    [SerializeField]
    private HeroDragDropContainer evolvingHeroSlot;
    [SerializeField]
    private HeroDragDropContainer feederHeroSlot;
    [SerializeField]
    private UILabel errorLabel;
    [SerializeField]
    private UIButton evolveButton;

    /// <summary>
    /// Set in the confirmation callback and read on success to find the evolved hero; both reply
    /// handlers reset it to null.
    /// </summary>
    private string evolvedHeroInstanceId;
    
    private void OnEnable()
    {
        evolvingHeroSlot.OnItemChanged += OnEvolvingHeroChanged;
        feederHeroSlot.OnItemChanged += OnFeederHeroChanged;
        
        GameController.Instance.Game.ServerEvents.EvolveHeroSuccess += OnEvolveHeroSuccess;
        GameController.Instance.Game.ServerEvents.EvolveHeroFail += OnEvolveHeroFail;

        errorLabel.text = PriroRex.String("UI_EVOLVE_HERO_DEFAULT_MESSAGE");
        // The button stays disabled until a slot change passes validation.
        evolveButton.isEnabled = false;
    }

    private void OnDisable()
    {
        evolvingHeroSlot.OnItemChanged -= OnEvolvingHeroChanged;
        feederHeroSlot.OnItemChanged -= OnFeederHeroChanged;

        // Disabling the tab sends any slotted heroes back to their source container.
        evolvingHeroSlot.ReturnContainedItemToReturnContainer();
        feederHeroSlot.ReturnContainedItemToReturnContainer();

        GameController.Instance.Game.ServerEvents.EvolveHeroSuccess -= OnEvolveHeroSuccess;
        GameController.Instance.Game.ServerEvents.EvolveHeroFail -= OnEvolveHeroFail;
    }

    private void OnEvolveHeroSuccess()
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        SerializableHero serializedHero = GameController.Instance.UserInformation.GetHeroByInstanceId(evolvedHeroInstanceId);
        if (serializedHero == null)
        {
            Debug.LogError("OnEvolveHeroSuccess: couldn't get hero data for instance id " + evolvedHeroInstanceId);
            Analytics.LogEvent(AnalyticsEvents.Hero_Evolved, "HeroId", "UNKNOWN", "HeroLevel", "UNKNOWN", "HeroRarity", "UNKNOWN");
        }
        else
        {
            // The level is derived from the hero's experience through the level definitions; the
            // hero's rarity falls back to UNKNOWN if its definition is missing.
            int heroLevel = LevelDefinitionController.Instance.GetDefinitionForExperience(serializedHero.HeroExperience).Level;
            HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(serializedHero.HeroDefinitionId);
            Analytics.LogEvent(AnalyticsEvents.Hero_Evolved, "HeroId", serializedHero.HeroDefinitionId.ToString(), "HeroLevel", heroLevel.ToString(), "HeroRarity", heroDef != null ? heroDef.Rarity.ToString() : "UNKNOWN");
        }

        evolvingHeroSlot.ClearContainedItem();
        feederHeroSlot.ClearContainedItem();

        // When the hero lookup failed, the definition id 0 is looked up instead. With no
        // definition found, a plain success box replaces the fanfare.
        int heroDefinitionId = serializedHero != null ? serializedHero.HeroDefinitionId : 0;
        HeroDefinition heroDefinition = HeroDefinitionController.Instance.FindById(heroDefinitionId);
        if (heroDefinition != null)
        {
            GachaPullVisualizerHUD hud = GameController.Instance.UIManager.PushMenu<GachaPullVisualizerHUD>(true);
            hud.InitForEvolution(heroDefinition, serializedHero.HeroEvolution, serializedHero.HeroExperience);
            // OnEvolutionFanfareComplete removes this handler itself when it runs.
            hud.ReturningToGame += OnEvolutionFanfareComplete;
        }
        else
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_EVOLVE_HERO_SUCCESS"), PriroRex.String("UI_EVOLVE_HERO_SUCCESS_MESSAGE"), PriroRex.String("UI_OK"), null);
        }

        evolvedHeroInstanceId = null;
    }

    private void OnEvolveHeroFail(ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_INVITE_ERROR_TITLE"), PriroRex.String("UI_ERROR_CODE", returnCode.ToString()), PriroRex.String("UI_OK"), null);
        
        evolvedHeroInstanceId = null;
    }

    private void OnEvolutionFanfareComplete(GachaPullVisualizerHUD menu)
    {
        menu.ReturningToGame -= OnEvolutionFanfareComplete;
        
        HeroDeckTeamPanel teamPanel = GameController.Instance.UIManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
        teamPanel.OnChangeStateToEvolve();
    }

    private void OnEvolvingHeroChanged()
    {
        evolveButton.isEnabled = CheckForValidEvolutionState();
    }

    private void OnFeederHeroChanged()
    {
        evolveButton.isEnabled = CheckForValidEvolutionState();
    }

    /// <summary>
    /// Checks the requirements in a fixed order, and the first one that fails sets the message: an
    /// evolving hero is present, it has evolution 0, a feeder is present, both share a definition
    /// id, and the feeder is in no deck. For example, an evolving hero with evolution 1 shows the
    /// already-evolved message whatever the feeder.
    /// </summary>
    private bool CheckForValidEvolutionState()
    {
        SerializableHero evolvingHero = GetEvolvingHeroData();
        if (evolvingHero == null)
        {
            errorLabel.text = PriroRex.String("UI_EVOLVE_HERO_DEFAULT_MESSAGE");
            return false;
        }

        if (evolvingHero.HeroEvolution > 0)
        {
            errorLabel.text = PriroRex.String("UI_EVOLVE_HERO_ERROR_ALREADY_EVOLVED");
            return false;
        }

        SerializableHero feedHero = GetFeederHeroData();
        if (feedHero == null)
        {
            errorLabel.text =  PriroRex.String("UI_EVOLVE_HERO_ERROR_NEED_SACRIFICE");
            return false;
        }

        if (evolvingHero.HeroDefinitionId != feedHero.HeroDefinitionId)
        {
            errorLabel.text =  PriroRex.String("UI_EVOLVE_HERO_ERROR_SACRIFICE_HERO_WRONG");
            return false;
        }

        if (DeckManager.Instance.IsHeroInAnyDeck(feedHero.HeroInstanceId))
        {
            errorLabel.text =  PriroRex.String("UI_EVOLVE_HERO_ERROR_SACRIFICE_HERO_IN_DECK");
            return false;
        }
        
        errorLabel.text =  PriroRex.String("UI_EVOLVE_HERO_EVERYTHING_READY");
        return true;
        
    }
    
    /// <summary>
    /// Only checks that both slots hold a hero; the fuller checks apply through the button's
    /// enabled state. The lambda keeps the ids read here, so slot changes while the box is open do
    /// not change what is sent. The back button acts as the second button, Cancel.
    /// </summary>
    public void OnEvolveButtonPressed()
    {
        string evolvingHeroInstanceId = evolvingHeroSlot.GetContainedItemInstanceId();
        if (string.IsNullOrEmpty(evolvingHeroInstanceId))
        {
            return;
        }

        string feederHeroInstanceId = feederHeroSlot.GetContainedItemInstanceId();
        if (string.IsNullOrEmpty(feederHeroInstanceId))
        {
            return;
        }

        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_EVOLVE_HERO"),
            PriroRex.String("UI_EVOLVE_HERO_CONFIRM"),
            PriroRex.String("UI_OK"),
            () =>
                {
                    GameController.Instance.UIManager.ShowWaitSpinner(null, WaitSpinnerReason.EvolveHero, 10f, null);
                    evolvedHeroInstanceId = evolvingHeroInstanceId;
                    Operations.EvolveHero(evolvingHeroInstanceId, feederHeroInstanceId);
                },
            PriroRex.String("UI_CANCEL"),
            null,
            MessageBox.BackButtonEnum.ButtonTwo);
    }

    /// <summary>
    /// An empty slot returns null, and the lookup can also return null for an unknown id.
    /// </summary>
    private SerializableHero GetEvolvingHeroData()
    {
        string instanceId = evolvingHeroSlot.GetContainedItemInstanceId();
        if (string.IsNullOrEmpty(instanceId))
        {
            return null;
        }

        return GameController.Instance.UserInformation.GetHeroByInstanceId(instanceId);
    }

    private SerializableHero GetFeederHeroData()
    {
        string instanceId = feederHeroSlot.GetContainedItemInstanceId();
        if (string.IsNullOrEmpty(instanceId))
        {
            return null;
        }

        return GameController.Instance.UserInformation.GetHeroByInstanceId(instanceId);
    }
}
