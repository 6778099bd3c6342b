/*
 * Plays character sound clips picked at random from the audio set in AudioSetId, looked up per
 * AudioContext through AudioSetDefinitionController. PlayClipForContext and PlayAttackSound both
 * end in PlayClipFromBank. That method can skip a context while the object from its previous sound
 * still exists, using a per-context dictionary. Attack sounds try a weapon-specific context first
 * and fall back to the generic Attack one.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Core;
using Photon.MmoDemo.Common;

public class CharacterSoundController : MonoBehaviour
{
	public int AudioSetId { get; set; }
	
	/// <summary>
	/// Holds the last sound object returned for each context when overlaps are prevented. Entries
	/// are overwritten and never removed, and a destroyed object compares equal to null in Unity.
	/// </summary>
	private Dictionary<AudioContext, GameObject> currentlyPlayingSounds = new Dictionary<AudioContext, GameObject>();
	
	public virtual void PlayClipForContext( AudioContext context, float bankVolumeMultiplier = 1f, bool preventOverlaps = false, bool useRandomPitch = false )
	{
		if (AudioSetDefinitionController.Instance == null)
		{
			return;
		}
		
		// Zero means no audio set, so nothing plays and no warning is logged.
		if (AudioSetId == 0)
		{
			return;
		}
		
		IEnumerable<AudioClip> clipBank = AudioSetDefinitionController.Instance.GetClipsForContextFromSets(context, new int[1] { AudioSetId });
		if (clipBank != null && clipBank.Count() > 0)
		{
			this.PlayClipFromBank(clipBank, bankVolumeMultiplier: bankVolumeMultiplier, preventOverlaps: preventOverlaps, overlapContext: context, useRandomPitch: useRandomPitch);
		}
		else
		{
			Debug.LogWarning("no clip for context " + context + " in the character sound bank (" + AudioSetId + ")", this);
		}
	}
	
	protected void PlayClipFromBank(IEnumerable<AudioClip> bank, float bankVolumeMultiplier = 1f, bool preventOverlaps = false, AudioContext? overlapContext = null, 
		bool useRandomPitch = false)
	{
		// Without a context there is no dictionary key to check, so overlap prevention is switched
		// off instead of failing.
		if (preventOverlaps && !overlapContext.HasValue)
		{
			Debug.LogWarning("PlayClipFromBank: needs overlap context for sorting");
			preventOverlaps = false;
		}
		
		if (bank == null)
		{
			return;
		}
		
		// The list is built once so the count check and the random pick don't enumerate the source
		// twice.
		List<AudioClip> clipBank = bank.ToList();
		
		if (clipBank.Count == 0)
		{
			return;
		}
		
		if (preventOverlaps)
		{
			GameObject lastPlayingClip;
			// A stored object that still exists means the earlier clip is treated as still
			// playing. Once that object has been destroyed, it compares as null and a new clip may
			// start.
			if (currentlyPlayingSounds.TryGetValue(overlapContext.Value, out lastPlayingClip) && lastPlayingClip != null)
			{
				return;
			}
		}
		
		AudioClip selectedClip = Util.RandomElement(clipBank);
			
		GameObject go = AudioController.PlaySfxClip(selectedClip, transform, Vector3.zero, bankVolumeMultiplier, useRandomPitch);
		if (preventOverlaps && go != null)
		{
			this.currentlyPlayingSounds[overlapContext.Value] = go;
		}
	}
	
	/// <summary>
	/// Weapon types not listed map to the generic Attack context, which PlayAttackSound takes as
	/// the sign to skip the specific lookup.
	/// </summary>
	private static AudioContext GetAttackAudioContextForWeaponType( Weapon.AnimType weaponAnimType )
	{
		switch (weaponAnimType)
		{
		case Weapon.AnimType.Bow:
			return AudioContext.BowAttack;
		case Weapon.AnimType.DualWield:
			return AudioContext.DualWieldAttack;
		case Weapon.AnimType.Staff:
			return AudioContext.StaffAttack;
		case Weapon.AnimType.Sword:
			return AudioContext.SwordAttack;
		case Weapon.AnimType.TwoHand:
			return AudioContext.TwoHandAttack;
		case Weapon.AnimType.Wand:
			return AudioContext.WandAttack;
		default:
			return AudioContext.Attack;
		}
	}
	
	public void PlayAttackSound( Weapon.AnimType weaponAnimType )
	{
		AudioContext audioContext = GetAttackAudioContextForWeaponType( weaponAnimType );
		
		if (audioContext == AudioContext.Attack)
		{
			PlayClipFromBank(AudioSetDefinitionController.Instance.GetClipsForContextFromSets(AudioContext.Attack, new int[1] { AudioSetId }));
		}
		else
		{
			IEnumerable<AudioClip> specificWeaponTypeAttackClips = AudioSetDefinitionController.Instance.GetClipsForContextFromSets(audioContext, new int[1] { AudioSetId });
			if (specificWeaponTypeAttackClips.Any())
			{
				PlayClipFromBank(specificWeaponTypeAttackClips);
			}
			else
			{
				// fall back to default
				PlayClipFromBank(AudioSetDefinitionController.Instance.GetClipsForContextFromSets(AudioContext.Attack, new int[1] { AudioSetId }));
			}
		}
	}
	
	public void PlayStepSound()
	{
		// Step sounds use random pitch but no overlap prevention.
		this.PlayClipForContext(AudioContext.Step, useRandomPitch:true);
	}
}
