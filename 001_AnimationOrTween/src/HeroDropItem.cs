/*
 * A draggable hero tile that shows one owned hero's class, rarity, level, portrait, event bonus
 * and deck-usage marker, and moves between HeroDragDropContainer slots. Init resolves the instance
 * id to the owned hero and its definition, and Refresh later updates only the level and in-use
 * marker. During a drag, start detaches the tile, move toggles the scroll view and highlights the
 * hovered container, and release reparents the tile, swaps contents with the source container and
 * raises OnDropped. SetParent places the tile directly without any of that. The base-class fields
 * mParent, mGrid and mTable hold the tile's current home and are re-resolved after every
 * placement.
 */
using System;
using Photon.MmoDemo.Common;
using UnityEngine;

public class HeroDropItem : UIDragDropItem
{
	[SerializeField]
	private UISprite classIcon;

	[SerializeField]
	private UISprite rarityIcon;

	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UILabel bonusLabel;

	[SerializeField]
	private UITexture heroPortrait;

	[SerializeField]
	private UISprite inUseSprite;

	[SerializeField]
	private AudioClip onPickedUpSoundEffect;

	[SerializeField]
	private AudioClip onSlottedSoundEffect;

	/// <summary>
	/// Running sum of horizontal drag movement since the drag began, compared against the tile
	/// sprite's width to decide whether the scroll view may keep scrolling.
	/// </summary>
	private float horizontalDelta;

	/// <summary>
	/// The one container currently highlighted, so that moving to another container or to empty
	/// space unhighlights it first.
	/// </summary>
	private HeroDragDropContainer lastHovered;

	private string _heroInstanceId;

	public event Action onShowCard;

	public event Action onHideCard;

	public event Action OnPickedUp;

	public event Action<bool> OnDropped;

	public string HeroInstanceId
	{
		get { return _heroInstanceId; }
	}

	/// <summary>
	/// The id is stored before lookups, so Refresh and UpdateInUseSprite still use it even when a
	/// lookup fails and the method returns with widgets untouched.
	/// </summary>
	public void Init(string heroInstanceId)
	{
		_heroInstanceId = heroInstanceId;

		var heroOwned = GameController.Instance.UserInformation.GetHeroByInstanceId(heroInstanceId);
		if (heroOwned == null)
		{
			Debug.LogError("no hero found for user with instance id " + heroInstanceId, this);
			return;
		}
		var heroDefId = heroOwned.HeroDefinitionId;
		var heroDef = HeroDefinitionController.Instance.FindById(heroDefId);
		if (heroDef == null)
		{
			Debug.LogError("couldn't find hero definition with ID " + heroDefId, this);
			return;
		}

		UpdateInUseSprite();

		HeroHelper.UpdateClassIcon(classIcon, heroDef.WeaponAnimType);
		HeroHelper.UpdateRarityIcon(rarityIcon, heroDef.Rarity, heroOwned.HeroEvolution);

		// Experience is mapped to a level definition, so the label shows its Level rather than the
		// raw experience value.
		var currLvl = heroOwned.HeroExperience;
		var currLvlDef = LevelDefinitionController.Instance.GetDefinitionForExperience(currLvl);
		levelLabel.text = PriroRex.String("UI_LEVEL_SHORT", PriroRex.Number(currLvlDef.Level));

		var assetId = AssetLoader.Instance.FindAssetIdByName(heroDef.Id.ToString());
		// The portrait arrives asynchronously through the callback, and the loaded object is cast
		// to Texture2D.
		AssetLoader.Instance.LoadAsset(assetId, delegate(int loadedAssetId, UnityEngine.Object obj)
		{
			heroPortrait.mainTexture = (Texture2D)obj;
		});

		// The bonus shows only for a nonzero event id that equals the current event and has at
		// least one modifier set; an EventId of 0 never qualifies, even if the current event is 0.
		// The rarity icon is hidden while the bonus shows.
		if (((heroDef.EventAttributes.EventId != 0) && (heroDef.EventAttributes.EventId == GameController.Instance.CurrentEventId)) && (heroDef.EventAttributes.AttributeModifierSetIds.Count > 0))
		{
			string bonusTxt = PriroRex.String("UI_EVENT_CAPS");

			// Evolved heroes (HeroEvolution above 0) get " +" appended to the bonus text.
			if (heroOwned.HeroEvolution > 0)
			{
				bonusTxt += " +";
			}

			bonusLabel.text = bonusTxt;
			NGUITools.SetActive(rarityIcon.gameObject, false);
		}
		else
		{
			bonusLabel.text = string.Empty;
			NGUITools.SetActive(rarityIcon.gameObject, true);
		}
	}

	public void Refresh()
	{
		var heroOwned = GameController.Instance.UserInformation.GetHeroByInstanceId(_heroInstanceId);
		if (heroOwned == null)
		{
			Debug.LogError("HeroDropItem.Refresh -- null hero data for hero instance id " + _heroInstanceId);
			return;
		}

		var currLvl = heroOwned.HeroExperience;
		var currLvlDef = LevelDefinitionController.Instance.GetDefinitionForExperience(currLvl);
		levelLabel.text = PriroRex.String("UI_LEVEL_SHORT", PriroRex.Number(currLvlDef.Level));

		UpdateInUseSprite();
	}

	private void UpdateInUseSprite()
	{
		inUseSprite.enabled = DeckManager.Instance.IsHeroInAnyDeck(_heroInstanceId);
	}
	
	/// <summary>
	/// The collider is disabled so hover checks find the surface under the pointer rather than the
	/// tile itself. The touch id, original parent and layout containers are recorded for use on
	/// release.
	/// </summary>
	protected override void OnDragDropStart()
	{
		horizontalDelta = 0f;

		if (mCollider != null)
		{
			mCollider.enabled = false;
		}

		mTouchID = UICamera.currentTouchID;

		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
		
		if (UIDragDropRoot.root != null)
		{ 
			// The tile is moved under the drag root while dragging; mParent still holds where it
			// came from.
			mTrans.parent = UIDragDropRoot.root;
		}

		var pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		NGUITools.MarkParentAsChanged(gameObject);

		AudioController.PlayUiClip(onPickedUpSoundEffect);

		if (OnPickedUp != null)
		{
			OnPickedUp();
		}
	}

	protected override void OnDragDropMove(Vector3 delta)
	{
		base.OnDragDropMove(delta);
		// Example: with a sprite width of 100, moves of 60 and then 50 total 110, which disables
		// scrolling. Dragging back to under 100 re-enables it.
		horizontalDelta += delta.x;
		var scrollViewLimit = gameObject.GetComponent<UISprite>();

		if (mDragScrollView != null)
		{
			// Stop scroll view when dragged far enough
			if (Mathf.Abs(horizontalDelta) >= scrollViewLimit.width && mDragScrollView.enabled)
			{
				mDragScrollView.enabled = false;
			}
			// if scroll view is stopped and not reached the limit yet, then start scrolling
			else if (Mathf.Abs(horizontalDelta) < scrollViewLimit.width && !mDragScrollView.enabled)
			{	
				mDragScrollView.enabled = true;
			}
		}

		// Hover is resolved to the nearest HeroDragDropContainer among the hovered object's
		// parents.
		if (UICamera.hoveredObject != null)
		{
			HeroDragDropContainer surface = NGUITools.FindInParents<HeroDragDropContainer>(UICamera.hoveredObject.transform);
			// The last hovered object is different
			if (surface != null && lastHovered != surface)
			{
				// Unhighlight the last one
				if (lastHovered != null)
				{
					lastHovered.OnHover(false);
				}

				// Highlight the newly hovered surface
				surface.OnHover(true);
				lastHovered = surface;
				
			}
			// Not hovering over anything meaningful
			else if (surface == null && lastHovered != null)
			{
				// Unhighlight the last one
				lastHovered.OnHover(false);
				lastHovered = null;
			}
		}
		else
		{
			if (lastHovered != null)
			{
				lastHovered.OnHover(false);
				lastHovered = null;
			}
		}
	}
	
	/// <summary>
	/// When cloneOnDrag is set, the dragged object is a copy and is destroyed on release.
	/// </summary>
	protected override void OnDragDropRelease(GameObject surface)
	{
		if (!cloneOnDrag)
		{
			mTouchID = int.MinValue;

			if (mCollider != null)
			{
				mCollider.enabled = true;
			}

			// Is there a drop container?
			UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;

			// If the container's "reparent target" is the same as the current parent, then don't bother
			// reparenting -- this is just a slot swap.
			if (container != null && container.reparentTarget == mParent)
			{
				container = null;
			}

			bool dropSuccessful = container != null;

			// If this item was dropped on top of a drop container, re-parent it
			if (container != null)
			{
				mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
				var pos = mTrans.localPosition;
				pos.z = 0f;
				mTrans.localPosition = pos;
				AudioController.PlayUiClip(onSlottedSoundEffect);
			}
			else
			{
				mTrans.parent = mParent;
			}

			// The source container is found from the original parent before mParent is overwritten
			// further down.
			var oldHeroDragDropContainer = mParent.gameObject
				? NGUITools.FindInParents<HeroDragDropContainer>(mParent.gameObject)
				: null;

			var heroDragDropContainer = container as HeroDragDropContainer;
			// Swap case: an item already in the target moves into the source container, and the
			// target is cleared without callback; this tile is put into the target by
			// ReplaceContainedItem further down. If the target was empty, the source is cleared
			// with its callback.
			if (oldHeroDragDropContainer != null && dropSuccessful)
			{
				var oldHeroDropItem = heroDragDropContainer != null ? heroDragDropContainer.ContainedItem : null;
				if (oldHeroDropItem != null)
				{
					oldHeroDragDropContainer.ClearContainedItemWithoutCallback();
					oldHeroDragDropContainer.PopulateWithItem(oldHeroDropItem);

					heroDragDropContainer.ClearContainedItemWithoutCallback();
				}
				else
				{
					oldHeroDragDropContainer.ClearContainedItem();
				}
			}

			// Update the table, if any
			if (mTable != null)
			{
				mTable.repositionNow = true;
			}

			// Update the grid, if any
			if (mGrid != null)
			{
				mGrid.repositionNow = true;
			}

			// Set the new parent for this drag and drop item
			mParent = mTrans.parent;
			mGrid = NGUITools.FindInParents<UIGrid>(mParent);
			mTable = NGUITools.FindInParents<UITable>(mParent);

			if (mDragScrollView != null)
			{
				mDragScrollView.enabled = true;
				mDragScrollView.FindScrollView();
            }

			NGUITools.MarkParentAsChanged(gameObject);

			mTrans.localScale = Vector3.one;

			// Update the table, if any
			if (mTable != null)
			{
				mTable.repositionNow = true;
			}

			// Update the grid, if any
			if (mGrid != null)
			{
				mGrid.repositionNow = true;
			}

			// Runs after reparenting and layout updates, so the container receives this tile in
			// its final place and loses its highlight.
			if (heroDragDropContainer != null && dropSuccessful)
			{
				heroDragDropContainer.ReplaceContainedItem(this);
				heroDragDropContainer.OnHover(false);
			}

			UpdateInUseSprite();

			if (OnDropped != null)
			{
				// Listeners learn whether the tile landed in a new container.
				OnDropped(dropSuccessful);
			}
		}
		else
		{
			NGUITools.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Places the tile in a container without a drag: no sound, no contained-item bookkeeping and
	/// no events.
	/// </summary>
	public void SetParent(UIDragDropContainer container)
	{
		mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
		
		var pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		mTrans.localScale = Vector3.one;

		mParent = mTrans.parent;
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
		NGUITools.MarkParentAsChanged(gameObject);

		// Update the table, if any
		if (mTable != null)
		{
			mTable.repositionNow = true;
		}

		// Update the grid, if any
		if (mGrid != null)
		{
			mGrid.repositionNow = true;
		}

		UpdateInUseSprite();
	}

	public void OnShowCard()
	{
		var heroCardPanel = GameController.Instance.UIManager.PushMenu<HeroCardPanel>(false);
		heroCardPanel.Init(HeroInstanceId);
		// The onHideCard handlers present at this moment are attached to the panel's close event;
		// handlers added later are not.
		heroCardPanel.onCloseEvent += onHideCard;

		if (onShowCard != null)
		{
			onShowCard();
		}
	}
}
