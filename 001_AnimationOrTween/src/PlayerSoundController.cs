/*
 * Plays a character's audio clip for a context by looking it up across two audio sets, the
 * character's AudioSetId and the player-specific PlayerAudioSetId. It plays from the combined clip
 * list, or logs a warning naming both set ids when neither set has a clip.
 */
using System.Linq;
using Debug = UnityEngine.Debug;

using UnityEngine;

public class PlayerSoundController : CharacterSoundController 
{
    public int PlayerAudioSetId { get; set; }

    public override void PlayClipForContext (AudioContext context, float bankVolumeMultiplier = 1, bool preventOverlaps = false, bool useRandomPitch = false)
    {
        if (AudioSetDefinitionController.Instance == null)
        {
            return;
        }

        // Both set ids go into one lookup, so a context missing from one bank can still be served
        // by the other.
        var clips = AudioSetDefinitionController.Instance.GetClipsForContextFromSets(context, AudioSetId, PlayerAudioSetId);
        if (clips != null && clips.Any())
        {
            PlayClipFromBank(clips, bankVolumeMultiplier, preventOverlaps, context, useRandomPitch);
        }
        else
        {
            Debug.LogWarning("no clip for context " + context + " in either the character sound bank (" + AudioSetId + ") or player sound bank (" + PlayerAudioSetId + ")", this);
        }
    }
}
