/*
 * Shows two edge widgets as a low-health warning for the player's avatar. Awake hides both widgets
 * and registers with GameController for avatar changes. Each new avatar gets its Health and
 * MaxHealth observed, and the previous avatar is unsubscribed. A health change sets the running
 * flag. While that flag is set, Update feeds the DangerModulator every frame.
 */
#region

using UnityEngine;

#endregion

internal class LowHealthEffect : MonoBehaviour
{
    [SerializeField] private UIWidget leftSide;
    [SerializeField] private UIWidget rightSide;
    [SerializeField] private DangerModulator dangerModulator;

    private float currentHealth;
    private float maxHealth;
    private bool running;
    private Photon.MmoDemo.Client.MyItem observedAvatar;

    private void Awake()
    {
        leftSide.alpha = 0;
        rightSide.alpha = 0;
        GameController.Instance.AddAvatarSetEventWatcher(OnAvatarSet);
    }

    private void OnDestroy()
    {
        GameController.Instance.RemoveAvatarSetEventWatcher(OnAvatarSet);
        if (observedAvatar != null)
        {
            observedAvatar.Health.RemoveObserver(OnPlayerHealthChanged);
            observedAvatar.MaxHealth.RemoveObserver(OnPlayerHealthChanged);
        }
    }

    private void OnAvatarSet(Photon.MmoDemo.Client.MyItem avatar)
    {
        // Unsubscribing the old avatar first means that after a switch, only the current avatar's
        // health drives this effect.
        if (observedAvatar != null)
        {
            observedAvatar.Health.RemoveObserver(OnPlayerHealthChanged);
            observedAvatar.MaxHealth.RemoveObserver(OnPlayerHealthChanged);
        }
        observedAvatar = avatar;
        avatar.Health.AddObserver(OnPlayerHealthChanged);
        avatar.MaxHealth.AddObserver(OnPlayerHealthChanged);
    }

    private void OnPlayerHealthChanged(Photon.MmoDemo.Client.Item avatar)
    {
        if (!avatar.Health.HasBeenSet || !avatar.MaxHealth.HasBeenSet)
            return;

        currentHealth = avatar.Health.Value;
        maxHealth = avatar.MaxHealth.Value;
        // The effect runs only below a quarter of max health while still alive. For example, 20 of
        // 100 gives 0.2, so it runs; 0 health stops it.
        running = currentHealth/maxHealth < 0.25f && currentHealth > 0f;
        if (leftSide != null)
            leftSide.enabled = running;
        if (rightSide != null)
            rightSide.enabled = running;
    }

    private void Update()
    {
        if (running == false)
            return;
        // Health is measured against the 25% threshold. At 20 of 100 the fraction is 20/25 = 0.8,
        // so the interval is 0.5 + 1.5 × 0.8 = 1.7. As health nears zero, the interval shrinks
        // toward 0.5.
        dangerModulator.timerInterval = Mathf.Lerp(0.5f, 2f, currentHealth/(maxHealth*0.25f));
        dangerModulator.ModulateColor(leftSide, currentHealth, maxHealth*0.25f);
        dangerModulator.ModulateColor(rightSide, currentHealth, maxHealth*0.25f);
    }
}
