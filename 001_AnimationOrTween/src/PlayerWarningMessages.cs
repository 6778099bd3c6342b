/*
 * Plays a low-health sound once each time the player's health drops below a quarter of max health,
 * then re-arms only after health climbs back above that line. Assigning PlayerItem subscribes to
 * health changes. The first change seen decides whether the warning starts armed.
 */
using Debug = UnityEngine.Debug;
using Item = Photon.MmoDemo.Client.Item;
using MyItem = global::Photon.MmoDemo.Client.MyItem;

using UnityEngine;

public class PlayerWarningMessages : MonoBehaviour
{
    public CharacterSoundController CharacterSounds { get; set; }

    public MyItem PlayerItem
    {
        set
        {
            if (value == null) { return; }

            value.Health.AddObserver(OnPlayerHealthChanged);
        }
    }

    private const float healthWarnPercentage = 0.25f;
    /// <summary>
    /// Null until the first health change; true means armed, so the next drop below the threshold
    /// plays the sound.
    /// </summary>
    private bool? shouldWarnOnLowHealth;

    private void OnPlayerHealthChanged(Item playerItem)
    {
        if (CharacterSounds == null)
        {
            return;
        }
        
        if (!shouldWarnOnLowHealth.HasValue)
        {
            // Example: with MaxHealth 200 the threshold is 50. A first notification at 120 arms
            // the warning, a later one at 40 plays the sound and disarms it, and health must rise
            // above 50 to re-arm.
            shouldWarnOnLowHealth = playerItem.Health.Value > CalcHealthWarnThreshold(playerItem);
        }

        if (shouldWarnOnLowHealth.Value)
        {
            if (playerItem.Health.Value < CalcHealthWarnThreshold(playerItem))
            {
                CharacterSounds.PlayClipForContext(AudioContext.LowHealth, preventOverlaps: true);
                shouldWarnOnLowHealth = false;
            }
        }
        else
        {
            if (playerItem.Health.Value > CalcHealthWarnThreshold(playerItem))
            {
                shouldWarnOnLowHealth = true;
            }
        }
    }

    private int CalcHealthWarnThreshold(Item player)
    {
        // With MaxHealth unset the threshold is 0, so no warning plays for non-negative health.
        if (!player.MaxHealth.HasBeenSet) { return 0; }
        // The cast truncates, so with MaxHealth 203 the value 50.75 becomes 50.
        return (int)(healthWarnPercentage * player.MaxHealth.Value);
    }
}
