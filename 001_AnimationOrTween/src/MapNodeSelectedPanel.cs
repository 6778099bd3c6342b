/*
 * Panel for a selected map stage. Init fills the stage labels from MapNodeSelectedData, loads deck
 * stats and a hero model preview, and places the difficulty meter by comparing stage strength with
 * the current deck's HP power. Init, deck switching and the server DeckUpdate and AvatarUpdated
 * events all repeat one refresh sequence over DeckManager's current deck: UpdateTeamStats,
 * UpdateHeroPreview, then a meter update. That sequence reads the stage affinity and strength from
 * mapNodeData, so Init must run first. OnEnable attaches the event handlers and OnDisable detaches
 * them; OnDisable also clears the play callback and disables the HeroPreviewer unless
 * OnEditLoadout set the bypass flag.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class MapNodeSelectedPanel : NGPanel {
	[SerializeField]
	private UILabel stageNameLabel;

	[SerializeField]
	private UILabel awardsLabel;

	[SerializeField]
	private UIWidget uiWidget;

	[SerializeField]
	private UIButton playButton;

	[SerializeField]
	private UIButton nextDeckButton;

	[SerializeField]
	private UIButton prevDeckButton;

	[SerializeField]
	private UIButton editLoadoutButton;

	[SerializeField]
	private UILabel selectedDeckName;

	[SerializeField]
	private UILabel healthLabel;

	[SerializeField]
	private UILabel attackLabel;

	[SerializeField]
	private UISprite affinityIcon;

	[SerializeField]
	private UILabel affinityLabel;

	[SerializeField]
	private UISprite affinityOpposingIcon;

	[SerializeField]
	private UILabel affinityMatchUpLabel;

	[SerializeField]
	private UISprite stageAffinityIcon;

	[SerializeField]
	private DifficultyMeter difficultyMeter;

	[SerializeField]
	private UISprite heroSilhouette;

	[SerializeField]
	private UISprite modelLoadingSprite;

	[SerializeField]
	private UITexture heroModelPreviewTexture;

	[SerializeField]
	private UITransition transitionOut;

	[SerializeField]
	private UISprite stageIcon;

	[SerializeField]
	private UILabel stageDescription;

	/// <summary>
	/// Set by UpdateTeamStats: the rounded percent from the deck's affinityStat when the stage
	/// affinity opposes the leader's affinity, otherwise 0.
	/// </summary>
	private int affinityBonusPercent;

	private Affinity leaderAffinity;

	private EventDifficulty difficulty;

	private int blockId;

	private MapNodeSelectedData mapNodeData;

	/// <summary>
	/// When true, OnDisable leaves the HeroPreviewer enabled; OnEditLoadout sets it and Init resets
	/// it to false.
	/// </summary>
	private bool bypassDisablingHeroPreviewOnDisable;

	/// <summary>
	/// Invoked by PlayButtonClicked before entering the event; cleared in OnDisable and
	/// OnDestroyNGPanel.
	/// </summary>
	private event System.Action playCallback;

	public UIWidget widget
	{
		get
		{
			return uiWidget;
		}
	}

	/// <summary>
	/// Copied from the data in Init; zero-based, and shown to the player plus one.
	/// </summary>
	public int stageId
	{
		get;
		private set;
	}

	public UIButton playStageButton
	{
		get
		{
			return playButton;
		}
	}

	public UIButton nextButton
	{
		get
		{
			return nextDeckButton;
		}
	}

	public UIButton prevButton
	{
		get
		{
			return prevDeckButton;
		}
	}

	public UIButton loadoutButton
	{
		get
		{
			return editLoadoutButton;
		}
	}

	/// <summary>
	/// Order matters here: mapNodeData is stored first because UpdateTeamStats reads its stage
	/// affinity, and DeckManager is initialised before any current-deck reads. The preview starts
	/// in Loading, so the loading sprite shows until the spawn callback chooses Model or
	/// Silhouette.
	/// </summary>
	public void Init(MapNodeSelectedData data, System.Action playCallback)
	{
		mapNodeData = data;
		SetPreviewState(PreviewState.Loading);
		SetStageType(data.blockType);
		// The displayed number is stageId + 1, so stage 0 shows as 1.
		stageNameLabel.text = PriroRex.String("UI_STAGE_NAME", PriroRex.Number(data.stageId + 1));
		awardsLabel.text = PriroRex.Number(data.eventPointsAward);
		stageId = data.stageId;
		this.playCallback = playCallback;
		difficulty = data.difficulty;
		blockId = data.blockId;
		SetStageAffinity(data.stageAffinity);
		DeckManager.Instance.Init(null);
		UpdateTeamStats();
		DeckData currentDeckData = DeckManager.Instance.GetCurrentDeckData();
		int computedDeckHPPower = currentDeckData.GetComputedDeckHPPower(data.stageAffinity);
		// The meter marker comes from the stage strength against the deck's HP power, computed for
		// this stage's affinity.
		float percentage = HeroHelper.CalculateEventDifficultyPercentage(data.stageStrength, computedDeckHPPower);
		difficultyMeter.UpdateMarker(percentage);
		HeroPreviewer heroPreviewer = GameController.Instance.UIManager.HeroPreviewer;
		// The previewer is pointed at this panel's texture before UpdateHeroPreview spawns a model
		// into it.
		heroPreviewer.Initialize(HeroPreviewer.CameraMode.BustSmall, heroModelPreviewTexture, false);
		UpdateHeroPreview();
		bypassDisablingHeroPreviewOnDisable = false;
	}

	/// <summary>
	/// A non-null callback is queued on transitionOut before hiding; with null the panel just
	/// hides.
	/// </summary>
	public void Hide(UITransition.Callback callback)
	{
		if(callback != null)
		{
			transitionOut.AddCallback(callback);
		}
		Visible = false;
	}

	/// <summary>
	/// These overloads match the DeckUpdate and AvatarUpdated event signatures. Both ignore their
	/// arguments and run the full refresh.
	/// </summary>
	private void RefreshDeckPreview(int deckIndex, SerializableDeck deck)
	{
		RefreshDeckPreview();
	}

	private void RefreshDeckPreview(string heroInstanceId, int avatarId, int deckIndex)
	{
		RefreshDeckPreview();
	}

	/// <summary>
	/// Repeats Init's refresh steps without touching the stage labels, using the mapNodeData that
	/// Init stored.
	/// </summary>
	private void RefreshDeckPreview()
	{
		DeckManager.Instance.Init(null);
		UpdateTeamStats();
		GameController.Instance.UIManager.HeroPreviewer.Initialize(HeroPreviewer.CameraMode.BustSmall, heroModelPreviewTexture, false);
		UpdateHeroPreview();
		DeckData currentDeckData = DeckManager.Instance.GetCurrentDeckData();
		difficultyMeter.UpdateMarker(HeroHelper.CalculateEventDifficultyPercentage(mapNodeData.stageStrength, currentDeckData.GetComputedDeckHPPower(mapNodeData.stageAffinity)));
	}

	private void OnEnable()
	{
		// Added here and removed in OnDisable, so handlers do not pile up across enable cycles.
		GameController.Instance.Game.ServerEvents.DeckUpdate += RefreshDeckPreview;
		GameController.Instance.Game.ServerEvents.AvatarUpdated += RefreshDeckPreview;
	}

	private void OnDisable()
	{
		playCallback = null;
		// Skipped after OnEditLoadout, so the previewer is not disabled when this panel hides for
		// the loadout editor.
		if(!bypassDisablingHeroPreviewOnDisable)
		{
			GameController.Instance.UIManager.HeroPreviewer.Disable();
		}
		GameController.Instance.Game.ServerEvents.DeckUpdate -= RefreshDeckPreview;
		GameController.Instance.Game.ServerEvents.AvatarUpdated -= RefreshDeckPreview;
	}

	private void UpdateTeamStats()
	{
		// The loadout number is one-based: currentDeckIndex 2 shows as 3.
		selectedDeckName.text = PriroRex.String("UI_LOADOUT", PriroRex.Number(DeckManager.Instance.currentDeckIndex + 1));
		DeckData currentDeckData = DeckManager.Instance.GetCurrentDeckData();
		healthLabel.text = PriroRex.Number(currentDeckData.hp);
		attackLabel.text = PriroRex.Number(currentDeckData.attack);
		HeroHelper.UpdateAffinityIcon(affinityIcon, currentDeckData.leadersAffinity);
		// These defaults describe the no-bonus case. They are replaced only when the stage
		// affinity equals the opposing affinity of the leader.
		affinityBonusPercent = 0;
		string text = PriroRex.String("UI_AFFINITYNOBONUS");
		Color color = new Color(1f, 0.8196f, 27f / 51f);
		leaderAffinity = currentDeckData.leadersAffinity;
		Affinity opposingAffinity = RpgStatController.Instance.Stats.GetOpposingAffinity(leaderAffinity);
		HeroHelper.UpdateAffinityIcon(affinityOpposingIcon, mapNodeData.stageAffinity);
		if (opposingAffinity == mapNodeData.stageAffinity)
		{
			text = PriroRex.String("UI_AFFINITYBONUS");
			color = Color.green;
			// affinityStat is a fraction: 0.25 becomes 25, which shows as "+" followed by the
			// percent-bonus string.
			affinityBonusPercent = Mathf.RoundToInt(currentDeckData.affinityStat * 100f);
		}
		affinityMatchUpLabel.text = text;
		affinityMatchUpLabel.color = color;
		affinityLabel.text = "+" + PriroRex.String("UI_PERCENT_BONUS", PriroRex.Number(affinityBonusPercent));
		int numValidDecks = DeckManager.Instance.GetNumValidDecks();
		// With one valid deck or none, both deck-cycling buttons are disabled.
		bool flag = numValidDecks >1;
		nextButton.isEnabled = flag;
		prevButton.isEnabled = flag;
	}

	private void SetStageAffinity(Affinity affinity)
	{
		// The icon is hidden for Affinity.None, and its sprite name is set only when it is shown.
		NGUITools.SetActive(stageAffinityIcon.gameObject, affinity != Affinity.None);
		if(affinity != Affinity.None)
		{
			stageAffinityIcon.spriteName = ClientConstants.GetSpriteNameForAffinity(affinity);
		}
	}

	protected override void OnDestroyNGPanel()
	{
		base.OnDestroyNGPanel();
		playCallback = null;
	}

	private void UpdateHeroPreview()
	{
		DeckData currentDeckData = DeckManager.Instance.GetCurrentDeckData();
		// The preview shows the hero in the deck's Active slot, resolved from instance id to
		// definition id to HeroDefinition.
		string instanceIdForSlot = currentDeckData.deck.GetInstanceIdForSlot(DeckSlot.Active);
		int heroDefinitionId = GameController.Instance.UserInformation.GetHeroByInstanceId(instanceIdForSlot).HeroDefinitionId;
		HeroDefinition heroDefinition = HeroDefinitionController.Instance.FindById(heroDefinitionId);
		// An unknown definition only logs a warning and leaves the preview state unchanged, for
		// example Loading right after Init.
		if(heroDefinition == null)
		{
			Debug.LogWarning("Unknown hero with id " + heroDefinitionId, this);
		}
		else
		{
			SetPreviewState(PreviewState.Loading);
			SetHeroSilhouette(heroSilhouette, heroDefinition);
			// FinishHeroPreviewerSpawn is passed as the spawn callback and picks the final preview
			// state.
			GameController.Instance.UIManager.HeroPreviewer.SpawnModel(heroDefinition, FinishHeroPreviewerSpawn);
		}
	}

	private void FinishHeroPreviewerSpawn()
	{
		// Falls back to the silhouette when the previewer ends up without a model.
		PreviewState state = ((!GameController.Instance.UIManager.HeroPreviewer.HasModel) ? PreviewState.Silhouette : PreviewState.Model);
		SetPreviewState(state);
	}

	private void SetPreviewState(PreviewState state)
	{
		// Each state makes exactly one of the silhouette, the loading sprite or the model texture
		// active. The texture's alpha is reset to 1 every time.
		NGUITools.SetActive(heroSilhouette.gameObject, state == PreviewState.Silhouette);
		NGUITools.SetActive(modelLoadingSprite.gameObject, state == PreviewState.Loading);
		NGUITools.SetActive(heroModelPreviewTexture.gameObject, state == PreviewState.Model);
		heroModelPreviewTexture.alpha = 1f;
	}

	private void SetStageType(EventBlockType type)
	{
		// Both widgets are optional, and a missing one is skipped. The icon always uses the Locked
		// node state.
		if (stageIcon != null)
		{
			stageIcon.spriteName = ClientConstants.GetIconForEventBlockType(type, ClientConstants.EventNodeState.Locked);
		}
		if (stageDescription != null)
		{
			stageDescription.text = ClientConstants.GetLocalizationDescriptionForEventBlockType(type);
		}
	}

	private static void SetHeroSilhouette(UISprite sprite, HeroDefinition heroDef)
	{
		string heroSilhouetteSpriteName = HeroHelper.GetHeroSilhouetteSpriteName(heroDef);
		// A null or empty name leaves the sprite's previous image in place.
		if(!string.IsNullOrEmpty(heroSilhouetteSpriteName))
		{
			sprite.spriteName = heroSilhouetteSpriteName;
			sprite.MarkAsChanged();
		}
	}

	public void AffinityInfoClicked()
	{
	}

	/// <summary>
	/// The callback runs before EnterEvent. EnterEvent uses the difficulty and blockId cached in
	/// Init and the deck index currently chosen in the panel.
	/// </summary>
	public void PlayButtonClicked()
	{
		if(playCallback != null)
		{
			playCallback();
		}
		GameController.Instance.SetRecordingMetadata(mapNodeData.difficulty, mapNodeData.stageId);
		Operations.EnterEvent(difficulty, blockId, DeckManager.Instance.currentDeckIndex);
		Visible = false;
	}

	public void BackButtonClicked()
	{
		Visible = false;
	}

	/// <summary>
	/// Moves to the next valid deck, then repeats the refresh sequence: stats, hero preview and
	/// difficulty meter.
	/// </summary>
	public void NextTeamButtonClicked()
	{
		DeckManager.Instance.NextValidDeck();
		UpdateTeamStats();
		UpdateHeroPreview();
		DeckData currentDeckData = DeckManager.Instance.GetCurrentDeckData();
		difficultyMeter.UpdateMarker(HeroHelper.CalculateEventDifficultyPercentage(mapNodeData.stageStrength, currentDeckData.GetComputedDeckHPPower(mapNodeData.stageAffinity)));
	}

	/// <summary>
	/// Same as NextTeamButtonClicked, but steps backward through the valid decks.
	/// </summary>
	public void PrevTeamButtonClicked()
	{
		DeckManager.Instance.PrevValidDeck();
		UpdateTeamStats();
		UpdateHeroPreview();
		DeckData currentDeckData = DeckManager.Instance.GetCurrentDeckData();
		difficultyMeter.UpdateMarker(HeroHelper.CalculateEventDifficultyPercentage(mapNodeData.stageStrength, currentDeckData.GetComputedDeckHPPower(mapNodeData.stageAffinity)));
	}

	public void OnEditLoadout()
	{
		// Set before hiding, so OnDisable does not disable the HeroPreviewer.
		bypassDisablingHeroPreviewOnDisable = true;
		HeroDeckTeamPanel heroDeckTeamPanel = GameController.Instance.UIManager.PushMenu<HeroDeckTeamPanel>(true);
		heroDeckTeamPanel.InitWithDeck(DeckManager.Instance.currentDeckIndex);
		// Passes this stage's strength and affinity along with the current deck index.
		heroDeckTeamPanel.SetStageDifficultyInfo(mapNodeData.stageStrength, mapNodeData.stageAffinity);
		Visible = false;
	}
}
