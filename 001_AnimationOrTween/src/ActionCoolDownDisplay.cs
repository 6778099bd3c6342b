/*
 * Drives a radial cooldown: Init turns the given icon into a 360-degree filled sprite, and each
 * frame Update counts the time down, emptying the serialized cooldown sprite while the icon fills
 * back in.
 */
using UnityEngine;

public class ActionCoolDownDisplay : MonoBehaviour
{
    [SerializeField]
    private UISprite cooldownFilledSprite;
    private UISprite actionIcon;

    float coolDownTimeMax;
    float coolDownTime;

    public void Init(UISprite icon, float time)
    {
        if (icon == null)
        {
            return;
        }

        actionIcon = icon;

        actionIcon.type = UISprite.Type.Filled;
        actionIcon.fillDirection = UISprite.FillDirection.Radial360;
        actionIcon.fillAmount = 1;
        actionIcon.invert = true;
        coolDownTimeMax = time;
        coolDownTime = time;
    }
    
    void Update()
    {
        if (coolDownTime <= 0f)
        {
            return;
        }

        coolDownTime -= Time.deltaTime;
        coolDownTime = Mathf.Max(0f, coolDownTime);
        // For example, a 4 s cooldown with 1 s left gives 0.25, so the cooldown sprite is a
        // quarter full and the icon three quarters.
        float fillAmount = coolDownTime / coolDownTimeMax;
        cooldownFilledSprite.fillAmount = fillAmount;
        actionIcon.fillAmount = 1f - fillAmount;
    }
}
