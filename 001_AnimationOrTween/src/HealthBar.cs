/*
 * Watches the current avatar's Health, updates a ratio bar on every change and adds a delayed
 * drain animation when health falls. The avatar arrives through the GameController's avatar-set
 * event. Switching avatars moves the health observer to the new avatar, and OnDestroy removes both
 * the event watcher and the observer.
 */
using Photon.MmoDemo.Client;
using UnityEngine;

class HealthBar : MonoBehaviour
{
    [SerializeField] private RatioBar ratioBar;
    [SerializeField] private DrainingBar drainingBar;
    private Item observedAvatar;

    void Start()
    {
        GameController.Instance.AddAvatarSetEventWatcher(OnAvatarSet);
    }

    void OnDestroy()
    {
        GameController.Instance.RemoveAvatarSetEventWatcher(OnAvatarSet);
        if (observedAvatar != null)
        {
            observedAvatar.Health.RemoveObserver(OnHealthChanged);
            observedAvatar = null;
        }
    }

    void OnAvatarSet(MyItem avatar)
    {
        if (observedAvatar != null)
        {
            // The observer is removed from the old avatar first, so only the current avatar drives
            // the bars.
            observedAvatar.Health.RemoveObserver(OnHealthChanged);
        }
        observedAvatar = avatar;
        observedAvatar.Health.AddObserver(OnHealthChanged);
    }

    void OnHealthChanged(Item avatar)
    {
        if (ratioBar == null)
        {
            Debug.LogWarning("RatioBar not set for HealthBar");
            return;
        }

        // Updates are skipped until both the health and the max health values have been received.
        if (!avatar.Health.HasBeenSet || !avatar.MaxHealth.HasBeenSet)
        {
            Debug.LogWarning("A property has not been set yet.");
            return;
        }
        
        // The ratio bar gets its values before the zero check, so it updates even when max health
        // is 0; only the drain ratios need the division.
        ratioBar.SetValues(avatar.Health.Value, avatar.MaxHealth.Value);

        if (avatar.MaxHealth.Value == 0)
        {
            Debug.LogWarning("Max Health is 0");
            return;
        }

        float maxHealth = avatar.MaxHealth.Value;
        // Example: health falling from 80 to 50 with a max of 100 drains the bar from 0.8 to 0.5;
        // healing gives lastRatio below newRatio, so no drain starts.
        float lastRatio = avatar.Health.LastValue / maxHealth;
        float newRatio = avatar.Health.Value / maxHealth;

        if (lastRatio > newRatio){
            drainingBar.Drain(lastRatio, newRatio);
        }
    }
}
