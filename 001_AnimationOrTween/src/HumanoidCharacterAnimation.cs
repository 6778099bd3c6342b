/*
 * Drives a humanoid character's legacy Animation component by layering weapon-dependent full-body
 * clips under generated leg-only and upper-body copies. WeaponSetAnimationController holds one set
 * of names per weapon type and falls back to the no-weapon set where a run, idle or attack entry
 * is empty. HumanoidCharacterAnimation copies source clips under new names in OnPrefabLoaded, and
 * SetupAnimations then gives those names masks and layers, so the copies must already exist.
 * Setting CombatState or WeaponAnimType recomputes the idle clip, and the weapon type also
 * refreshes the combat run name that the leg-only run is derived from.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using UnityEngine;

/// <summary>
/// The animation names for one weapon type. Empty run, idle or attack entries make the controller
/// use the no-weapon set, but the one-shot idle list has no such fallback.
/// </summary>
[System.Serializable]
public class WeaponChangeableAnimations
{
	public string combatIdleAnimName;
	public List<string> combatIdleOneShotAnimNames = new List<string>();

	public string runAnimName;
	public List<string> attackAnimNames = new List<string>();
}

/// <summary>
/// Seven named sets: six for specific weapon types and one no-weapon default, which also serves any
/// Weapon.AnimType value the switches below don't list.
/// </summary>
[System.Serializable]
public class WeaponSetAnimationController
{
	public WeaponChangeableAnimations noWeaponAnimations = new WeaponChangeableAnimations();
	public WeaponChangeableAnimations swordWeaponAnimations = new WeaponChangeableAnimations();
	public WeaponChangeableAnimations wandWeaponAnimations = new WeaponChangeableAnimations();
	public WeaponChangeableAnimations bowWeaponAnimations = new WeaponChangeableAnimations();
	public WeaponChangeableAnimations twoHandWeaponAnimations = new WeaponChangeableAnimations();
	public WeaponChangeableAnimations dualWieldWeaponAnimations = new WeaponChangeableAnimations();
	public WeaponChangeableAnimations staffWeaponAnimations = new WeaponChangeableAnimations();

	public string GetAttackAnimationForWeaponAnimType(Weapon.AnimType weaponAnimType)
	{
		WeaponChangeableAnimations set = GetAnimationSetForWeaponAnimType(weaponAnimType);
		// Example: a Bow set with no attack names draws from the no-weapon attack list instead.
		if (set.attackAnimNames.Count == 0)
		{
			return Util.RandomElement(noWeaponAnimations.attackAnimNames);
		}
		else
		{
			return Util.RandomElement(set.attackAnimNames);
		}
	}

	/// <summary>
	/// Gets the run animation for weapon animation type.
	/// Null if it was not specified and no weapon animation fallback exists.
	/// </summary>
	public string GetRunAnimationForWeaponAnimType(Weapon.AnimType weaponAnimType)
	{
		WeaponChangeableAnimations set = GetAnimationSetForWeaponAnimType(weaponAnimType);
		// Example: a Sword set with an empty runAnimName returns the no-weapon run name, which may
		// itself be empty.
		if (!string.IsNullOrEmpty(set.runAnimName))
		{
			return set.runAnimName;
		}
		else
		{
			return noWeaponAnimations.runAnimName;
		}
	}

	/// <summary>
	/// gets the idle anim name to use for a particular weapon animation type.
	/// </summary>
	public string GetIdleAnimationForWeaponAnimType(Weapon.AnimType weaponAnimType)
	{
		WeaponChangeableAnimations set = GetAnimationSetForWeaponAnimType(weaponAnimType);
		if (!string.IsNullOrEmpty(set.combatIdleAnimName))
		{
			return set.combatIdleAnimName;
		}
		else
		{
			return noWeaponAnimations.combatIdleAnimName;
		}
	}

	/// <summary>
	/// The stored list is returned without fallback, so it may be empty, and changes made by a
	/// caller change the set itself.
	/// </summary>
	public List<string> GetIdleOneShotAnimNamesForWeaponAnimType(Weapon.AnimType weaponAnimType)
	{
		WeaponChangeableAnimations set = GetAnimationSetForWeaponAnimType(weaponAnimType);
		return set.combatIdleOneShotAnimNames;
	}

	/// <summary>
	/// iterates all weapon animation sets.  
	/// Note: It assumes the WeaponSetAnimationController as many weapon animation sets as there are types in Weapon.AnimType.  If this ever changes, this method must be changed!
	/// </summary>
	/// <returns>The weapon animation sets.</returns>
	public IEnumerable<WeaponChangeableAnimations> AllWeaponAnimSets()
	{
		// Fixed order. Callers here use it to visit every set when generating leg-only runs,
		// configuring layers and clearing names.
		yield return noWeaponAnimations;
		yield return swordWeaponAnimations;
		yield return wandWeaponAnimations;
		yield return bowWeaponAnimations;
		yield return twoHandWeaponAnimations;
		yield return dualWieldWeaponAnimations;
		yield return staffWeaponAnimations;
	}

	/// <summary>
	/// Gets the animation set for weapon animation type.
	/// </summary>
	/// <returns>The animation set for weapon animation type.</returns>
	/// <param name="weaponAnimType">Weapon anim type.</param>
	public WeaponChangeableAnimations GetAnimationSetForWeaponAnimType(Weapon.AnimType weaponAnimType)
	{
		// Any unlisted value, including the no-weapon type, lands on the default branch.
		switch (weaponAnimType)
		{
		case Weapon.AnimType.Sword:
			return swordWeaponAnimations;
		case Weapon.AnimType.Bow:
			return bowWeaponAnimations;
		case Weapon.AnimType.Wand:
			return wandWeaponAnimations;
		case Weapon.AnimType.TwoHanded:
			return twoHandWeaponAnimations;
		case Weapon.AnimType.DualWield:
			return dualWieldWeaponAnimations;
		case Weapon.AnimType.Staff:
			return staffWeaponAnimations;
		default:
			return noWeaponAnimations;
		}
	}

	/// <summary>
	/// Same type-to-case mapping as GetAnimationSetForWeaponAnimType, but it returns a fixed
	/// lowercase name instead, with noweapon as the default.
	/// </summary>
	public string GetWeaponClipNameForAnimType(Weapon.AnimType weaponAnimType)
	{
		switch (weaponAnimType)
		{
		case Weapon.AnimType.Sword:
			return "sword";
		case Weapon.AnimType.Bow:
			return "bow";
		case Weapon.AnimType.Wand:
			return "wand";
		case Weapon.AnimType.TwoHanded:
			return "twohand";
		case Weapon.AnimType.DualWield:
			return "dualwield";
		case Weapon.AnimType.Staff:
			return "staff";
		default:
			return "noweapon";
		}
	}
}

/// <summary>
/// Adds leg-only movement, an upper-body carry pose and weapon-dependent combat clips on top of
/// CharacterAnimation.
/// </summary>
public class HumanoidCharacterAnimation : CharacterAnimation
{
	/// <summary>
	/// Names of clips created at runtime by AddClip copies. A weapon's leg-only run is the prefix
	/// plus its run name, e.g. a run clip "run_sword" becomes "CUSTOM_leg_only_run_sword".
	/// </summary>
	const string runLowerBodyAnimName = "CUSTOM_run_lower";
	const string walkLowerBodyAnimName = "CUSTOM_walk_lower";
	const string rockUpperBodyIdleAnimName = "CUSTOM_rock_upper_idle";
	const string runAnimNamePrefix = "CUSTOM_leg_only_";
	// can be set by the AnimationCreationAid custom editor
	[HideInInspector]
	public WeaponSetAnimationController weaponSetAnimationController;
	[HideInInspector]
	public string rockPickUpAnimName;
	/// <summary>
	/// The source clip for the carry pose. It is copied into rockUpperBodyIdleAnimName and masked
	/// to the spine, so it plays over whatever the legs do.
	/// </summary>
	[HideInInspector]
	public string rockUpperBodySourceIdleAnimName; // wearing the rock
	[HideInInspector]
	public string rockThrowAnimName;
	
	/// <summary>
	/// Bones that restrict the generated clips. Leg copies use the center-of-gravity bone alone
	/// plus the whole hip hierarchy, and upper-body copies use the whole spine hierarchy.
	/// </summary>
	[SerializeField]
	private Transform centerOfGravityMixingTransform;
	[SerializeField]
	private Transform hipMixingTransform;
	[SerializeField]
	private Transform spineMixingTransform;

	private CharacterAnimationCombatState combatState;
	/// <summary>
	/// The setter calls SetIdleAnimation, which reads weaponSetAnimationController, so that
	/// controller must be assigned before the state is set.
	/// </summary>
	public CharacterAnimationCombatState CombatState
	{
		get				{ return combatState; }
		set				{ combatState = value; SetIdleAnimation(); }
	}

	/// <summary>
	/// The current weapon set's run name, refreshed only by the WeaponAnimType setter. When it is
	/// empty, the ordinary run is used even in combat.
	/// </summary>
	private string combatRunAnim;
	private Weapon.AnimType weaponAnimType;

	/// <summary>
	/// Order matters only loosely here: both refresh calls read the new weaponAnimType, so the
	/// field is assigned first.
	/// </summary>
	public Weapon.AnimType WeaponAnimType
	{
		get				{ return weaponAnimType; }
		set				{ weaponAnimType = value; SetIdleAnimation(); SetCombatRunAnimation(); }
	}

	public override Weapon.AnimType CurrentWeaponAnimType
	{
		get
		{
			return WeaponAnimType;
		}
	}

	void Awake()
	{
		Animation anim = animation;
		if (anim == null)
		{
			Debug.LogError("animation component is null in awake?", this);
			return;
		}

		// objects are disabled when loaded from mb priefab, so awake isn't called and setup isn't completed.  no idea why and couldn't find documentation that said this would happen, but hey.
		// it's ok to call multiple times here...
		if (anim.GetClip(runLowerBodyAnimName) == null)
		{
			// The missing lower-body run copy is taken as the sign that OnPrefabLoaded hasn't yet
			// run on this instance.
			OnPrefabLoaded();
		}
	}

	#region ItemContainer

	/// <summary>
	/// Sets the starting combat state from the item kind. Mobs fight when inside a dungeon,
	/// characters fight when not friendly, and any other kind logs a warning and stays out of
	/// combat.
	/// </summary>
	protected override void OnInitializedWithItem(Item item)
	{
		switch ((ItemType)item.Type)
		{
		case ItemType.Mob:
			CombatState = GameController.IsInDungeon ? CharacterAnimationCombatState.InCombat : CharacterAnimationCombatState.NotInCombat; // if we're not at the cottage, assume we're in combat
			break;
		case ItemType.Character:
			CombatState = item.Friendly ? CharacterAnimationCombatState.NotInCombat : CharacterAnimationCombatState.InCombat;
			break;
		default:
			Debug.LogWarning("unhandled item type " + ((ItemType)item.Type).ToString() + " in HumanoidCharacterAnimation");
			CombatState = CharacterAnimationCombatState.NotInCombat;
			break;
		}
	}

	protected override void OnItemWeaponAnimTypeChanged(Item item)
	{
		WeaponAnimType = item.WeaponAnimType.Value;
	}
	#endregion ItemContainer

	#region movement anim stuff

	protected override void EnterWalk()
	{
		base.EnterWalk();
		// The walk copy is on layer 10 with the leg mask, so only the legs follow it while lower
		// layers keep the torso.
		animation.CrossFade(walkLowerBodyAnimName, CROSSFADE_TIME);
	}

	protected override void UpdateWalkSpeed(float speed)
	{
		base.UpdateWalkSpeed(speed);
		// Sets the speed on the leg copy so the legs follow the speed passed in.
		animation[walkLowerBodyAnimName].speed = speed;
	}

	protected override void ExitWalk()
	{
		base.ExitWalk();
		// Blend to weight 0 fades only this clip over CROSSFADE_TIME. CrossFade would also fade
		// out the other clips on its layer.
		animation.Blend(walkLowerBodyAnimName, 0, CROSSFADE_TIME);
	}

	protected override void EnterRun()
	{
		base.EnterRun();
		// Picks the weapon's leg-only run copy when in combat with a combat run name, otherwise
		// the generic lower-body run.
		animation.CrossFade(GetLegOnlyRunAnimName(), CROSSFADE_TIME);
	}

	protected override void UpdateRunSpeed(float speed)
	{
		base.UpdateRunSpeed(speed);

		// The name is recomputed from the current combat state and weapon on every call.
		string _legOnlyRunAnimName = GetLegOnlyRunAnimName();
		animation[_legOnlyRunAnimName].speed = speed;
	}

	protected override void ExitRun()
	{
		base.ExitRun();
		
		animation.Blend(GetLegOnlyRunAnimName(), 0, CROSSFADE_TIME);
	}

	#endregion

	/// <summary>
	/// The full-body run uses the same test as GetLegOnlyRunAnimName, so the full-body clip and the
	/// leg clip stay paired.
	/// </summary>
	protected override string GetRunAnimName()
	{
		if (CombatState == CharacterAnimationCombatState.InCombat && !string.IsNullOrEmpty(combatRunAnim))
		{
			return combatRunAnim;
		}
		else
		{
			return runAnimName;	
		}
	}

	/// <summary>
	/// Example: in combat with combatRunAnim "run_bow" this returns "CUSTOM_leg_only_run_bow",
	/// which OnPrefabLoaded creates for each set that has a run name.
	/// </summary>
	private string GetLegOnlyRunAnimName()
	{
		if (CombatState == CharacterAnimationCombatState.InCombat && !string.IsNullOrEmpty(combatRunAnim))
		{
			return runAnimNamePrefix + combatRunAnim;
		}
		else
		{
			return runLowerBodyAnimName;
		}
	}

	#region IAttacker

	public override void DoAttack()
	{
		string attackAnim = weaponSetAnimationController.GetAttackAnimationForWeaponAnimType(WeaponAnimType);
		if (!string.IsNullOrEmpty(attackAnim))
		{
			// CrossFadeQueued with PlayNow starts a fresh copy of the clip immediately, so quick
			// repeated attacks can overlap. Attack clips are on layer 5 from SetupAnimations.
			animation.CrossFadeQueued(attackAnim, CROSSFADE_TIME, QueueMode.PlayNow);
		}
		else
		{
			Debug.LogError("no attack anims found on " + name, this);
		}
	}
	#endregion IAttacker

	private void SetIdleAnimation()
	{
		// Starts from the base idle and replaces it only when in combat and the weapon's combat
		// idle, or the no-weapon combat idle it falls back to, is non-empty. Example: a Sword set
		// with no idle and a no-weapon idle "combat_idle" gives "combat_idle". If both are empty,
		// the base idle stays.
		string idleAnim = idleAnimName;
		
		if (CombatState == CharacterAnimationCombatState.InCombat)
		{
			string combatIdleAnim = weaponSetAnimationController.GetIdleAnimationForWeaponAnimType(WeaponAnimType);
			if (!string.IsNullOrEmpty(combatIdleAnim))
			{
				idleAnim = combatIdleAnim;
			}
		}
		
		CurrentIdleAnimName = idleAnim;
	}

	private void SetCombatRunAnimation()
	{
		// Reads runAnimName directly, without the no-weapon fallback. A weapon with no run clip
		// therefore leaves combat on the normal run.
		WeaponChangeableAnimations set = weaponSetAnimationController.GetAnimationSetForWeaponAnimType(WeaponAnimType);
		combatRunAnim = set.runAnimName;
	}

	protected override List<string> GetPotentialOneShotIdleAnimNames()
	{
		// Only NotInCombat uses the base list. Every other state uses the weapon's one-shot list,
		// which may be empty.
		return CombatState == CharacterAnimationCombatState.NotInCombat ? 
			base.GetPotentialOneShotIdleAnimNames() : 
			weaponSetAnimationController.GetIdleOneShotAnimNamesForWeaponAnimType(WeaponAnimType);
	}

	/// <summary>
	/// Plays the pick-up clip on layer 9 and raises the carry pose to full weight. The carry blend
	/// happens even when no pick-up clip is named.
	/// </summary>
	public void PickUpItem()
	{
		if (string.IsNullOrEmpty(rockPickUpAnimName))
		{
			Debug.LogWarning("no rock pick up anim set", this);
		}
		else
		{
			animation.CrossFade(rockPickUpAnimName);
		}

		animation.Blend(rockUpperBodyIdleAnimName, 1f, CROSSFADE_TIME);
	}

	public void ThrowItem()
	{
		if (string.IsNullOrEmpty(rockThrowAnimName))
		{
			Debug.LogWarning("no rock throw anim set", this);
		}
		else
		{
			animation.CrossFade(rockThrowAnimName);
		}

		// Fades the carry pose out while the throw clip is starting, so the two overlap for
		// CROSSFADE_TIME.
		CancelCarry();
	}

	public void CancelCarry()
	{
		animation.Blend(rockUpperBodyIdleAnimName, 0f, CROSSFADE_TIME);
	}

	#region custom generatable animations
	/// <summary>
	/// Creates the runtime copies: lower-body run and walk, one leg-only run per weapon set that
	/// has a run name, and the carry idle when a source is named. SetupAnimations indexes
	/// animation[...] by these names, so they must exist first.
	/// </summary>
	public void OnPrefabLoaded()
	{
		CreateLegAnimation(runAnimName, runLowerBodyAnimName);
		CreateLegAnimation(walkAnimName, walkLowerBodyAnimName);

		foreach (WeaponChangeableAnimations animSet in weaponSetAnimationController.AllWeaponAnimSets())
		{
			if (string.IsNullOrEmpty(animSet.runAnimName))
			{
				Debug.LogWarning("no custom run anim name found for a weapon set (unknown) on " + name + ", custom weapon run anims will not work!", this);
			}
			else
			{
				CreateLegAnimation(animSet.runAnimName, runAnimNamePrefix + animSet.runAnimName);
			}
		}

		if (!string.IsNullOrEmpty(rockUpperBodySourceIdleAnimName))
		{
			CreateUpperBodyAnimation(rockUpperBodySourceIdleAnimName, rockUpperBodyIdleAnimName);
		}
	}

	/// <summary>
	/// Layer plan: one-shot idles on 1, attacks on 5, pick-up, throw and carry on 9, and leg-only
	/// copies on 10. The higher, hip-masked leg layer drives the lower body while lower layers keep
	/// the torso.
	/// </summary>
	protected override void SetupAnimations()
	{
		base.SetupAnimations();
		// setup any custom generated stuff we do not have pushed to the prefab by AnimationCreationAidEditor

		// leg only animations
		SetupLegAnimation(runLowerBodyAnimName);
		SetupLegAnimation(walkLowerBodyAnimName);

		// Run names get both full-body movement properties and a leg copy. The combat idle is set
		// to loop, and attack and one-shot idle lists are placed on their layers.
		foreach (WeaponChangeableAnimations animSet in weaponSetAnimationController.AllWeaponAnimSets())
		{
			if (!string.IsNullOrEmpty(animSet.runAnimName))
			{
				SetBaseMovementAnimProperties(animSet.runAnimName);
				SetupLegAnimation(runAnimNamePrefix + animSet.runAnimName);
			}

			SetBaseLoopingAnimProperties(animSet.combatIdleAnimName);

			SetAnimsToLayer(animSet.attackAnimNames, 5);
			SetAnimsToLayer(animSet.combatIdleOneShotAnimNames, 1);
		}

		// necessary with how we are crossfading over multiple layers (anything using a weapon)
		animation.SyncLayer(10);

		if (!string.IsNullOrEmpty(rockUpperBodySourceIdleAnimName))
		{
			SetupUpperBodyAnimation(rockUpperBodyIdleAnimName);
		}

		// Action animations that aren't full-body get the spine mask, so they move only the upper
		// body.
		foreach (ActionAnimationName entry in actionAnimations)
		{
			if (entry.isFullBodyAnimation == false)
			{
				foreach (string animName in entry.animNames)
				{
					SetUpperBodyMixingTransform(animName);
				}
			}
		}

		// Pick-up and throw share layer 9 with the carry pose, above attacks and below the legs.
		SetAnimToLayer(rockPickUpAnimName, 9);
		SetAnimToLayer(rockThrowAnimName, 9);

		// setup any pushed stuff 
		SetIdleAnimation();
	}

	/// <summary>
	/// Copies the source clip under a new name, and SetupLegAnimation adds the mask and layer
	/// later. A missing source only logs an error, so the target is never created.
	/// </summary>
	private void CreateLegAnimation(string sourceAnimName, string targetAnimName)
	{
		AnimationState sourceAnim = animation[sourceAnimName];
		if (sourceAnim == null)
		{
			Debug.LogError("Couldn't find source movement animation " + sourceAnimName);
			return;
		}

		animation.AddClip(sourceAnim.clip, targetAnimName);
	}

	/// <summary>
	/// Masks the target to the center-of-gravity bone alone plus the full hip hierarchy, then makes
	/// it loop on layer 10. A null center-of-gravity bone only logs, and the clip stays unmasked.
	/// </summary>
	private void SetupLegAnimation(string targetAnimName)
	{
		if (centerOfGravityMixingTransform == null)
		{
			Debug.LogError("Center of gravity transform mixing node not set", this);
		}
		else
		{
			animation[targetAnimName].AddMixingTransform(centerOfGravityMixingTransform, recursive: false);
			animation[targetAnimName].AddMixingTransform(hipMixingTransform, recursive: true);
		}

		SetAnimWrapMode(targetAnimName, WrapMode.Loop);

		SetAnimToLayer(targetAnimName, 10);
	}

	/// <summary>
	/// Same copy step as CreateLegAnimation, used for the carry pose. The spine mask and layer 9
	/// are added by SetupUpperBodyAnimation.
	/// </summary>
	private void CreateUpperBodyAnimation(string sourceAnimName, string targetAnimName)
	{
		AnimationState sourceAnim = animation[sourceAnimName];
		if (sourceAnim == null)
		{
			Debug.LogError("Couldn't find source movement animation " + sourceAnimName + " for target anim " + targetAnimName);
			return;
		}

		animation.AddClip(sourceAnim.clip, targetAnimName);
	}

	/// <summary>
	/// Empty names are skipped quietly. A missing spine bone logs an error and leaves the clip
	/// affecting the whole body.
	/// </summary>
	private void SetUpperBodyMixingTransform(string animName)
	{
		if (string.IsNullOrEmpty(animName))
		{
			return;
		}

		if (spineMixingTransform == null)
		{
			Debug.LogError("Spine mixing transform not set", this);
		}
		else
		{
			animation[animName].AddMixingTransform(spineMixingTransform, recursive: true);
		}
	}

	/// <summary>
	/// Loops the masked clip on layer 9 so the pose holds until CancelCarry blends it to zero.
	/// </summary>
	private void SetupUpperBodyAnimation(string animName)
	{
		if (string.IsNullOrEmpty(animName))
		{
			return;
		}

		SetUpperBodyMixingTransform(animName);

		SetAnimWrapMode(animName, WrapMode.Loop);

		SetAnimToLayer(animName, 9);
	}
	#endregion

	/// <summary>
	/// The base step runs first. The controller is then created if absent, so auto-population has
	/// sets to fill.
	/// </summary>
	protected override void InitializeContainersForAutoPopulation()
	{
		base.InitializeContainersForAutoPopulation();

		if (weaponSetAnimationController == null)
		{
			weaponSetAnimationController = new WeaponSetAnimationController();
		}
	}

	/// <summary>
	/// Clears carry names and each set's idle, one-shot and attack names. The run names inside
	/// weapon sets are left as they are.
	/// </summary>
	protected override void ClearSetAnimations()
	{
		base.ClearSetAnimations();

		// custom animations
		rockPickUpAnimName = null;
		rockUpperBodySourceIdleAnimName = null;
		rockThrowAnimName = null;

		if (weaponSetAnimationController != null)
		{
			foreach (WeaponChangeableAnimations set in weaponSetAnimationController.AllWeaponAnimSets())
			{
				set.combatIdleAnimName = null;
				set.combatIdleOneShotAnimNames.Clear();
				set.attackAnimNames.Clear();
			}
		}
	}

	/// <summary>
	/// Tries the names in order and returns the first match, so earlier names win. Returns null
	/// when none match.
	/// </summary>
	private static Transform FindFirstChildTransformMatchingAny(Transform parentTransform, params string[] potentialNames)
	{
		foreach (string potentialName in potentialNames)
		{
			Transform first = Util.FindFirstChildTransformMatching(parentTransform, potentialName);
			if (first != null)
			{
				return first;
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the three bones by rig control or bone names and logs each one that can't be found. A
	/// missing spine or center-of-gravity bone later makes setup log errors instead of applying a
	/// mask.
	/// </summary>
	public void AutoPopulateMixingTransforms()
	{
		spineMixingTransform = FindFirstChildTransformMatchingAny(transform, "Cntrl_SpineA", "Bn_Spine_A");
		if (spineMixingTransform == null)
		{
			Debug.LogWarning("couldn't find spine mixing transform by name", this);
		}

		centerOfGravityMixingTransform = FindFirstChildTransformMatchingAny(transform, "Cntrl_COG");
		if (centerOfGravityMixingTransform == null)
		{
			Debug.LogWarning("couldn't find center of gravity mixing transform by name", this);
		}

		hipMixingTransform = FindFirstChildTransformMatchingAny(transform, "Cntrl_Hip", "Bn_Hip");
		if (hipMixingTransform == null)
		{
			Debug.LogWarning("couldn't find hip mixing transform by name", this);
		}
	}
}
