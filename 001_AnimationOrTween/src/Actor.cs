/*
 * Client-side view of one networked Item. Initialize hooks item observers and the Moved event, and
 * each move is buffered as a timestamped snapshot. Every Update renders the actor 200 ms behind
 * server time. It interpolates between the two snapshots around that tick, or extrapolates from
 * the last one for up to half a second. Observers also manage the model, the nameplate and
 * visibility. On death an animation runs, then the model shrinks and the object is destroyed, and
 * OnDestroy removes the handlers that Initialize and Awake added.
 */
using Photon.MmoDemo.Client;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using System.Diagnostics;

public class Actor : ItemModelResponder
{
	/// <summary>
	/// Render delay in milliseconds, so at least one snapshot newer than the rendered tick is
	/// usually available to interpolate toward.
	/// </summary>
	public const int InterpolationTickPeriod = 200;

	#region Prefabs

	[SerializeField]
	private GameObject nameplatePrefab;

	[SerializeField]
	private GameObject questIconPrefab;

	[SerializeField]
	private GameObject dooberPrefab;

	#endregion

	#region Actor Movement

	/// <summary>
	/// Server time minus InterpolationTickPeriod; recomputed every Update.
	/// </summary>
	private int RenderTick;

	/// <summary>
	/// Kept sorted by ascending TimeStamp by OnMoved; both Find methods stop at the first
	/// out-of-range entry, so they depend on this order.
	/// </summary>
	private List<MoveSnapshot> MoveSnapshots;

	/// <summary>
	/// When set, it overrides the snapshot rotation while speed is below 0.1; FacePlayer sets it
	/// and EndFacePlayer clears it.
	/// </summary>
	private Quaternion? ForcedRotation;
	private Quaternion LastSnapshotRotation;

	#endregion

	#region UI Components

	private NameplatePanel Nameplate;

	#endregion

	private Dictionary<int, GameObject> buffObjects = null;
	private Transform cachedTransform = null;

	[SerializeField]
	private float deathTweenTime = 3.0f;
	[SerializeField]
	private iTween.EaseType deathTweenType = iTween.EaseType.easeInElastic;

	/// <summary>
	/// Hides Component.transform with the value cached in Awake, so it is null before Awake runs.
	/// </summary>
	public new Transform transform
	{
		get
		{
			return cachedTransform;
		}
	}

	/// <summary>
	/// Resources are always removed on death; other types are removed only when not friendly.
	/// </summary>
	private bool ShouldRemoveFromWorldOnDeath
	{
		get
		{
			if (Item.Type == (int)Photon.MmoDemo.Common.ItemType.Resource)
				return true;

			return !Item.Friendly;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		cachedTransform = base.transform;

		GameController.Instance.Game.ServerEvents.PartyMemberRemoved += OnPartyMemberRemoved;
	}

	private void OnPartyMemberRemoved(Dictionary<object, object> partyMemberData)
	{
		// Only the removal of the party member whose id equals this item's id makes this actor
		// fade out.
		var id = (int)partyMemberData[(byte)PartyDataKey.MemberId];
		if (id == Item.Id)
		{
			DestroyNamePlate();

			if (CharacterEffects != null)
			{
				CharacterEffects.SpawnDeathEffect();
			}

			FadeOutModel();
		}
	}

	private void Update()
	{
		// A destroyed Unity object compares equal to null even while its method is still running.
		if (this == null)//for some reason, this can occur if you rapidly unload a ton of actors
			return;

		// Sanity check, really shouldn't happen if things are set up correctly
		if (Item == null)
		{
			UnityEngine.Debug.LogError("this.Item == null in Actor update: " + gameObject.name, this);
			return;
		}

		// Hidden or uninitialized items skip movement and rotation entirely.
		if (Item.IsVisible.HasBeenSet && !Item.IsVisible.Value) return;
		if (!Item.Initialized) return;

		if (GameController.Instance == null)
		{
			UnityEngine.Debug.LogWarning("GameController.Instance is null", this);
			return;
		}

		if (GameController.Instance.Game == null)
		{
			UnityEngine.Debug.LogWarning("GameController.Instance.Game is null", this);
			return;
		}

		if (GameController.Instance.Game.Peer == null)
		{
			UnityEngine.Debug.LogWarning("GameController.Instance.Game.Peer == null", this);
			return;
		}

		RenderTick = GameController.Instance.Game.Peer.ServerTimeInMilliSeconds - Actor.InterpolationTickPeriod;

		float currentSpeed = 0f;

		if (MoveSnapshots.Count > 0)
		{
			// previous is the latest snapshot at or before the render tick, and next is the
			// earliest one after it. Pruning up to previous keeps it at index 0 so the list
			// doesn't grow without bound.
			MoveSnapshot? previous = FindStartLerpMoveForTick(RenderTick);
			MoveSnapshot? next = FindEndLerpMoveForTick(RenderTick);

			// Remove old moves until previous
			if (previous.HasValue)
				PruneMovesBeforeMove(previous.Value);

			if (previous.HasValue && next.HasValue)
			{
				// Always positive here, because next.TimeStamp > RenderTick >= previous.TimeStamp.
				float diff = (next.Value.TimeStamp - previous.Value.TimeStamp);

				// Lerp between prev and next move
				float weight = Mathf.Clamp01((RenderTick - previous.Value.TimeStamp) / diff);

				// E.g. previous at 1000, next at 1200 and RenderTick 1050 give weight 0.25, a
				// quarter of the way along.
				transform.position = Vector3.Lerp(previous.Value.Pos, next.Value.Pos, weight);
				LastSnapshotRotation = Quaternion.Slerp(previous.Value.Rot, next.Value.Rot, weight);

				// lerp speed too
				float speedDiff = (next.Value.Speed - previous.Value.Speed);
				currentSpeed = previous.Value.Speed + (weight * speedDiff);
			}
			else if (previous.HasValue)
			{
				LastSnapshotRotation = previous.Value.Rot;

				// We've run out of snapshots so forward exterapolate with previous position, up to half a second
				float exterapTime = Mathf.Min((RenderTick - previous.Value.TimeStamp) / 1000f, 0.5f);
				// E.g. previous at 1000 and RenderTick 1800 give 0.8 s, clamped to 0.5 s, so the
				// position is Pos + Vel * 0.5.
				transform.position = previous.Value.Pos + previous.Value.Vel * exterapTime;
				currentSpeed = previous.Value.Speed;
			}

			// If every snapshot is still in the future, position stays put and speed is passed as
			// 0.
			UpdateCurrentAnimationBasedOnSpeed(currentSpeed);
		}

		if ((ForcedRotation.HasValue) && (currentSpeed < 0.1f))
		{
			if (transform.rotation != ForcedRotation.Value)
			{
				// t = deltaTime / 0.1, so at 60 fps about 17% of the remaining turn happens each
				// frame; Slerp clamps t, so a frame of 0.1 s or longer snaps to the target.
				transform.rotation = Quaternion.Slerp(transform.rotation, ForcedRotation.Value, 1 * UnityEngine.Time.deltaTime / .1f);
			}
		}
		else
		{
			if (transform.rotation != LastSnapshotRotation)
			{
				transform.rotation = Quaternion.Slerp(transform.rotation, LastSnapshotRotation, 1 * UnityEngine.Time.deltaTime / .1f);
			}
		}
	}

	private void FadeOutModel()
	{
		if (this == null || gameObject == null)
		{
			return;
		}

		if (ModelObject == null)
		{
			UnityEngine.Debug.LogWarning("Model object is null when trying to scale it down after death.  Did the animation not play either?  On " + gameObject.name, this);
		}
		else
		{
			// Shrinks the model to zero over deathTweenTime with the configured ease.
			iTween.ScaleTo(ModelObject, iTween.Hash("scale", Vector3.zero, "time", deathTweenTime, "easetype", deathTweenType));
		}

		// Destroyed 0.5 s after the tween ends; disabling stops Update from moving the shrinking
		// actor meanwhile.
		UnityEngine.Object.Destroy(gameObject, deathTweenTime + 0.5f);
		enabled = false;
	}

	private MoveSnapshot? FindStartLerpMoveForTick(int tick)
	{
		MoveSnapshot? previous = null;

		foreach (MoveSnapshot move in MoveSnapshots)
		{
			if (move.TimeStamp <= tick)
			{
				previous = move;
			}
			else
			{
				break;
			}
		}

		return previous;
	}

	private MoveSnapshot? FindEndLerpMoveForTick(int tick)
	{
		MoveSnapshot? next = null;

		int length = MoveSnapshots.Count;
		for (int i = length - 1; i >= 0; i--)
		{
			MoveSnapshot move = MoveSnapshots[i];
			if (move.TimeStamp > tick)
			{
				next = move;
			}
			else
			{
				break;
			}
		}

		return next;
	}

	private void PruneMovesBeforeMove(MoveSnapshot move)
	{
		// IndexOf compares the struct field by field; index 0 or -1 removes nothing.
		int index = MoveSnapshots.IndexOf(move);
		if (index > 0)
		{
			MoveSnapshots.RemoveRange(0, index);
		}
	}

	/// <summary>
	/// Must run before Update, because MoveSnapshots is created here; the list exists even when the
	/// early return on a missing Peer is taken.
	/// </summary>
	public void Initialize(Item item)
	{
		Item = item;

		name = item.Id.ToString();

		item.Appearance.AddObserver(OnModelChanged);
		item.ModelId.AddObserver(OnModelChanged);

		item.IsVisible.AddObserver(OnVisibilityChanged);
		item.IsHidden.AddObserver(OnHiddenChanged);

		item.Health.AddObserver(OnHealthChanged);
		item.MaxHealth.AddObserver(OnHealthChanged);

		item.Moved += OnMoved;

		MoveSnapshots = new List<MoveSnapshot>();

		if (GameController.Instance.Game.Peer == null)
		{
			UnityEngine.Debug.LogError("Peer == null, disconnected?");
			return;
		}

		RenderTick = GameController.Instance.Game.Peer.ServerTimeInMilliSeconds - Actor.InterpolationTickPeriod;
	}

	private void OnHealthChanged(Item item)
	{
		// Nothing happens until both values have arrived.
		if (!item.Health.HasBeenSet || !item.MaxHealth.HasBeenSet)
			return;

		// Health greater than 0, ensure nameplate exists
		if (item.Health.Value > 0)
		{
			AddNamePlate();
		}
		// Health equal to 0, destroy nameplate if the item wasn't already at 0
		else if (!ShouldHaveFriendlyNamePlate && item.Health.Value == 0)
		{
			// Players and friendly monsters keep their nameplate at 0 health; negative health
			// changes nothing.
			DestroyNamePlate();
		}
	}

	/// <summary>
	/// Explicit teardown; observer removal happens in OnDestroy when Unity destroys the object.
	/// </summary>
	public void Destroy()
	{
		if (this == null)
		{
			UnityEngine.Debug.LogWarning("this == null in Actor Destroy()");
			return;
		}

		DestroyNamePlate();
		DestroyCombatText();

		UnityEngine.Object.Destroy(gameObject);
	}

	/// <summary>
	/// Removes exactly the observers Initialize added, plus the party handler from Awake when the
	/// game still exists.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		Item.Appearance.RemoveObserver(OnModelChanged);
		Item.ModelId.RemoveObserver(OnModelChanged);

		Item.IsVisible.RemoveObserver(OnVisibilityChanged);
		Item.IsHidden.RemoveObserver(OnHiddenChanged);

		Item.Health.RemoveObserver(OnHealthChanged);
		Item.MaxHealth.RemoveObserver(OnHealthChanged);

		Item.Moved -= OnMoved;

		if (GameController.Instance != null && GameController.Instance.Game != null)
		{
			GameController.Instance.Game.ServerEvents.PartyMemberRemoved -= OnPartyMemberRemoved;
		}
	}

	private void DestroyNamePlate()
	{
		if (Nameplate != null)
		{
			UnityEngine.Object.Destroy(Nameplate.gameObject);
			Nameplate = null;
		}
	}

	protected override void DoOnDeath()
	{
		// Stops every SpawnedEffect under this actor before the death sequence starts.
		SpawnedEffect[] effects = GetComponentsInChildren<SpawnedEffect>();
		foreach (SpawnedEffect effect in effects)
		{
			effect.Kill();
		}

		Item.Health.Value = 0;
		if (ShouldRemoveFromWorldOnDeath)
		{
			DestroyNamePlate();
		}

		// For player and monsters, animate their death - it'll call remove from world afterwards
		if (CharacterAnimation != null)
		{
			// The animation calls RemoveFromWorld when it finishes, so returning here avoids
			// removing the actor twice.
			CharacterAnimation.Die(RemoveFromWorld);
			return;
		}
		else if (Item.Type == (int)Photon.MmoDemo.Common.ItemType.Destructible)
		{
			if (ModelObject != null)
			{
				DestructibleItemAnimateOnDeath destructibleAnimation =
					ModelObject.GetComponent<DestructibleItemAnimateOnDeath>();

				if (destructibleAnimation != null)
				{
					destructibleAnimation.Die(RemoveFromWorld);
					return;
				}
				else
				{
					UnityEngine.Debug.LogWarning("Destructible " + name + " has died but does not have a destrictible item animate on death component", this);
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("Destructible " + name + " has died but doesn't have a model spawned yet", this);
			}
		}

		// If it doesn't have an animate on death, just remove from the world
		RemoveFromWorld();
	}

	/// <summary>
	/// Friendly players and monsters only play their death animation and stay in the world.
	/// </summary>
	private void RemoveFromWorld()
	{
		if (ShouldRemoveFromWorldOnDeath)
		{
			if (CharacterEffects != null)
			{
				CharacterEffects.SpawnDeathEffect();
			}
			FadeOutModel();
		}
	}

	public void AddNamePlate()
	{
		// Idempotent, and skipped entirely without a HUD.
		if (Nameplate != null) return;

		// Don't spawn friendly name plates if there isn't a valid UIManager, frame leak
		if (GameController.Instance.UIManager.HUD == null)
			return;

		GameObject nameplateObject = (GameObject)UnityEngine.Object.Instantiate(nameplatePrefab);
		Nameplate = nameplateObject.GetComponent<NameplatePanel>();
		Nameplate.Owner = this;

		// An actor that is transitioning in gives its new nameplate the same TransitionIn effect.
		if (this.gameObject.GetComponent<TransitionIn>() != null)
		{
			TransitionNamePlate();
		}
	}

	private void TransitionNamePlate()
	{
		if (Nameplate != null && Nameplate.gameObject.GetComponent<TransitionIn>() == null)
		{
			Nameplate.gameObject.AddComponent<TransitionIn>();
		}
	}

	/// <summary>
	/// Must mirror the six observers added in OnSpawn.
	/// </summary>
	protected override void RemoveModelObservers()
	{
		base.RemoveModelObservers();

		Item.BoundsSize.RemoveObserver(OnBoundsSizeChanged);
		Item.Speeds.RemoveObserver(OnSpeedsChanged);
		Item.Interactable.RemoveObserver(OnInteractableChanged);
		Item.FireCount.RemoveObserver(OnFireCountChanged);
		Item.InteractionCount.RemoveObserver(OnInteractionCountChanged);
		Item.Scale.RemoveObserver(OnModelScaleChanged);

		DestroyNamePlate();
	}

	protected override void OnSpawn(UnityEngine.GameObject modelObject)
	{
		base.OnSpawn(modelObject);

		if (this.gameObject.GetComponent<TransitionIn>() != null)
		{
			TransitionNamePlate();
		}

		Item.BoundsSize.AddObserver(OnBoundsSizeChanged);
		Item.Speeds.AddObserver(OnSpeedsChanged);
		Item.Interactable.AddObserver(OnInteractableChanged);
		Item.FireCount.AddObserver(OnFireCountChanged);
		Item.InteractionCount.AddObserver(OnInteractionCountChanged);
		Item.Scale.AddObserver(OnModelScaleChanged);
	}

	private void OnFireCountChanged(Item item)
	{
		if (ModelObject == null)
		{
			UnityEngine.Debug.LogError("Expecting model object to exist on " + item.Text + " when OnFireCountChanged changes", this);
			return;
		}

		// Models without a FireableAnimation ignore fire count changes.
		FireableAnimation fireableAnimation = ModelObject.GetComponentInChildren<FireableAnimation>();
		if (fireableAnimation != null)
		{
			fireableAnimation.SetFireCount(Item.FireCount.Value);
		}
	}

	private void OnInteractionCountChanged(Item item)
	{
		if (ModelObject == null)
		{
			UnityEngine.Debug.LogError("Expecting model object to exist on " + item.Text + " when OnInteractionCountChanged changes", this);
			return;
		}

		InteractableAnimation interactionAnimation = ModelObject.GetComponentInChildren<InteractableAnimation>();
		if (interactionAnimation != null)
		{
			interactionAnimation.SetInteractionCount(Item.InteractionCount.Value);
		}
	}

	private void ShowActor(bool show)
	{
		if (!show)
		{
			// Hiding a dead monster or destructible is ignored so its death sequence can finish.
			if (Item.Type == (int)Photon.MmoDemo.Common.ItemType.Monster || Item.Type == (int)Photon.MmoDemo.Common.ItemType.Destructible)
			{
				// Monsters and destructibles handle their own destruction logic elsewhere, don't just rip them from the world unless they should be removed after death
				if (HasDied)
				{
					return;
				}
			}
		}

		if (!show)
		{
			DestroyNamePlate();
			DestroyModelObject();
		}
		else
		{
			if (ModelObject == null)
			{
				// Showing again respawns the model from whichever model data is already known.
				if (Item.Appearance.HasBeenSet || Item.ModelId.HasBeenSet)
				{
					OnModelChanged(Item);
				}
			}

			if (ShouldHaveFriendlyNamePlate)
			{
				AddNamePlate();
			}
		}
	}

	private bool ShouldHaveFriendlyNamePlate
	{
		get
		{
			// Players always get one; monsters only when friendly.
			return (Item.Type == (int)Photon.MmoDemo.Common.ItemType.Player || (Item.Friendly && Item.Type == (int)Photon.MmoDemo.Common.ItemType.Monster));
		}
	}

	private void UpdateCurrentAnimationBasedOnSpeed(float speed)
	{
		if (CharacterAnimation != null)
		{
			CharacterAnimation.CurrentSpeed = speed;
		}
	}

	#region Position Updates

	public override void FacePlayer()
	{
		// Zeroing y keeps the turn about the vertical axis only.
		var turnDir = GameController.Instance.PlayerComponent.transform.position - transform.position;
		turnDir.Normalize();
		turnDir.y = 0;
		ForcedRotation = Quaternion.LookRotation(turnDir);
	}

	public override void EndFacePlayer()
	{
		ForcedRotation = null;
	}

	/// <summary>
	/// Write-only; it is ignored while there is no nameplate.
	/// </summary>
	public bool IsTargetedByPlayer
	{
		set
		{
			if (Nameplate != null)
			{
				Nameplate.SetIsTargetedByPlayer(value);
			}
		}
	}

	private void OnMoved(Item item)
	{
		// Speed is the magnitude of the velocity, e.g. (3,0,4) gives 5.
		MoveSnapshot m = new MoveSnapshot(Util.ToVector3(Item.Position), Util.ToQuaternion(Item.Rotation), Util.ToVector3(Item.Velocity), Util.ToVector3(Item.Velocity).magnitude, Item.CurrentTimeStamp);

		MoveSnapshots.Add(m);
		// Re-sorting after each add keeps snapshots ordered even when they arrive out of timestamp
		// order.
		MoveSnapshots.Sort((MoveSnapshot a, MoveSnapshot b) =>
		{
			return a.TimeStamp.CompareTo(b.TimeStamp);
		});
	}

	/// <summary>
	/// Immutable record of one server position update.
	/// </summary>
	private struct MoveSnapshot
	{
		public MoveSnapshot(Vector3 pos, Quaternion rot, Vector3 vel, float speed, int timeStamp)
		{
			Pos = pos;
			Rot = rot;
			Vel = vel;
			Speed = speed;
			TimeStamp = timeStamp;
		}

		public readonly Vector3 Pos;
		public readonly Quaternion Rot;
		public readonly Vector3 Vel;
		public readonly float Speed;
		public readonly int TimeStamp;
	}

	#endregion Position Updates

	#region Item Observers

	private void OnVisibilityChanged(Item item)
	{
		// An unset IsVisible counts as visible, and IsHidden set to true overrides it.
		bool isVisible = item.IsVisible.HasBeenSet ? item.IsVisible.Value : true;
		if (item.IsHidden.HasBeenSet && item.IsHidden.Value)
		{
			isVisible = false;
		}

		ShowActor(isVisible);

		if (isVisible)
		{
			// Snaps position and both rotations, so Update doesn't slerp from a stale orientation.
			transform.position = Util.ToVector3(item.Position);
			transform.rotation = Util.ToQuaternion(item.Rotation);
			LastSnapshotRotation = transform.rotation;
		}
	}

	private void OnHiddenChanged(Item item)
	{
		OnVisibilityChanged(item);
	}

	private void OnModelChanged(Item item)
	{
		// Appearance takes precedence over ModelId when both are set.
		if (item.Appearance.HasBeenSet)
		{
			SpawnModel(item.Appearance.Value.ModelId);
		}
		else if (item.ModelId.HasBeenSet)
		{
			SpawnModel(item.ModelId.Value);
		}

		if (ShouldHaveFriendlyNamePlate)
		{
			AddNamePlate();
		}
	}

	private void OnModelScaleChanged(Item item)
	{
		SetModelScale(Util.ToVector3(item.Scale.Value));
	}

	private void OnBoundsSizeChanged(Item item)
	{
		SetModelBoundsSize(Util.ToVector3(item.BoundsSize.Value));
	}

	private void OnInteractableChanged(Item item)
	{
	}

	private void OnSpeedsChanged(Item item)
	{
		// Index 0 is walk speed and index 1 is run speed, so the array needs at least two entries.
		float walkSpeed = item.Speeds.Value[0];
		float runSpeed = item.Speeds.Value[1];

		SetSpeeds(walkSpeed, runSpeed);
	}

	/// <summary>
	/// E.g. walk 2 and run 6 give a transition speed of 2 + 4 / 2 = 4.
	/// </summary>
	private void SetSpeeds(float walkSpeed, float runSpeed)
	{
		if (CharacterAnimation == null)
		{
			return;
		}

		// The midpoint is the transition midpoint, but don't set it to 0 because it will
		// prevent the animation from transitioning at all
		CharacterAnimation.RunTransitionSpeed = walkSpeed + (runSpeed - walkSpeed) / 2;
	}

	#endregion Item Observers
}
