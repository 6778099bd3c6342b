/*
 * Monster variant of character animation. Every attack comes from one list that auto-population
 * fills with clips whose names match "attack"; those clips go on layer 5 and one is picked at
 * random per attack. No clip is ever assigned as idle, and empty targeted or non-targeted spell
 * slots fall back to the first attack clip.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class MonsterCharacterAnimation : CharacterAnimation
{
	// can be set by the AnimationCreationAid custom editor
	[HideInInspector]
	public List<string> attackAnimNames;

	public override void DoAttack()
	{
		// An empty list logs an error and plays nothing. A picked name that is empty is skipped
		// without a message.
		if (attackAnimNames.Count == 0)
		{
			Debug.LogError("no attack anims found on " + name, this);
			return;
		}

		string animName = Util.RandomElement(attackAnimNames);
		
		if (!string.IsNullOrEmpty(animName))
		{
			animation.CrossFadeQueued(animName, CROSSFADE_TIME, QueueMode.PlayNow);
		}
	}

	#region CharacterAnimation
	protected override void SetupAnimations()
	{
		base.SetupAnimations();

		foreach (string attackAnimName in attackAnimNames)
		{
			SetAnimToLayer(attackAnimName, 5);
		}
	}

	protected override void InitializeContainersForAutoPopulation()
	{
		base.InitializeContainersForAutoPopulation();

		if (attackAnimNames == null)
		{
			attackAnimNames = new List<string>();
		}
	}

	protected override void ClearSetAnimations()
	{
		base.ClearSetAnimations();

		if (attackAnimNames != null)
		{
			attackAnimNames.Clear();
		}
	}

	/// <summary>
	/// Always declines, so auto-population never claims a clip as an idle here.
	/// </summary>
	protected override bool TryAssigningIdleAnimClip(AnimationState clip)
	{
		return false;
	}

	protected override bool TryAssigningAnimClip(AnimationState clip)
	{
		// Only clips matching "attack" are claimed and added. For any other clip this returns
		// false.
		if (ClipNameMatchesAny(clip, "attack"))
		{
			attackAnimNames.Add(clip.name);
		}
		else
		{
			return false;
		}
		return true;
	}

	protected override void VerifyAutoPopulatedAnimations()
	{
		WarnForEmptyRequiredAnimations(attackAnimNames, "attack");

		// just fallback to an attack anim if we didn't find one for these required classifications
		if (!GetAnimNamesForActionEffectAnimation(ActionEffectAnimation.Targeted).Any())
		{
			Debug.LogWarning(name + " has no targeted spell animation, defaulting to an attack anim...");
			// FirstOrDefault gives null when the attack list is empty, so in that case a null name
			// is added.
			AddActionEffectAnimation(ActionEffectAnimation.Targeted, attackAnimNames.FirstOrDefault());
		}

		if (!GetAnimNamesForActionEffectAnimation(ActionEffectAnimation.NonTargeted).Any())
		{
			Debug.LogWarning(name + " has no non-targeted spell animation, defaulting to an attack anim...");
			AddActionEffectAnimation(ActionEffectAnimation.NonTargeted, attackAnimNames.FirstOrDefault());
		}
	}
	#endregion CharacterAnimation
}
