/*
 * Shows a cooldown that ends at a wall-clock time. DisplayCooldown takes the start and end as tick
 * counts and turns the sprites on. Update then shows the remaining hours, minutes and seconds and
 * sets the fill to the share of time left. When the end passes, Update raises CooldownEnded and
 * deactivates its own GameObject. Clear hides the sprites and stops the countdown without raising
 * the event, and InitAffinity only sets the sprites' icons and colours.
 */
using System;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class CooldownDisplay : MonoBehaviour
{
    [SerializeField]
    private UISprite spriteFill;

    [SerializeField]
    private UISprite spriteBG;

    [SerializeField]
    private UILabel timeLeftLabel;

    private long totalTime;
    private long endTimeStamp;

    private bool displayingCooldown;

    public event Action<CooldownDisplay> CooldownEnded;

    /// <summary>
    /// (Re)Initialize the display based on the given Affinity.
    /// </summary>
    /// <param name="affinity"></param>
    public void InitAffinity(Affinity affinity)
    {
        HeroHelper.UpdateAffinityIcon(spriteFill, affinity);
        HeroHelper.UpdateAffinityIcon(spriteBG, affinity);
        spriteFill.color = Color.white;
        spriteBG.color = ColorUtil.colorGhostSprite;
    }

    void Update()
    {
        if (displayingCooldown)
        {
            // Ticks are compared with DateTime.UtcNow, so the values passed to DisplayCooldown
            // must be UTC tick counts; the time left is clamped at zero.
            long now = DateTime.UtcNow.Ticks;
            long timeLeftTicks = Math.Max(endTimeStamp - now, 0);
            TimeSpan ts = new TimeSpan(timeLeftTicks);

            // ts.Hours leaves out whole days, so 25 hours left shows as 01.
            string hours = ts.Hours.ToString("D2");
            string min = ts.Minutes.ToString("D2");
            string sec = ts.Seconds.ToString("D2");

            if (timeLeftLabel != null)
            {
                timeLeftLabel.text = PriroRex.String(
                    "UI_TimeHoursMinutesSeconds",
                    hours,
                    min,
                    sec);
            }

            spriteFill.fillAmount = (float)timeLeftTicks / totalTime;

            if (timeLeftTicks <= 0)
            {
                spriteFill.fillAmount = 0f;
                displayingCooldown = false;
                if (CooldownEnded != null)
                {
                    CooldownEnded(this);
                }
                gameObject.SetActive(false);
            }
        }
    }

    public void DisplayCooldown(long startTicks, long endTicks)
    {
        totalTime = endTicks - startTicks;
        endTimeStamp = endTicks;
        displayingCooldown = true;
        spriteFill.gameObject.SetActive(true);
        spriteBG.gameObject.SetActive(true);
    }

    public void Clear()
    {
        spriteFill.gameObject.SetActive(false);
        spriteBG.gameObject.SetActive(false);
        displayingCooldown = false;
    }
}
