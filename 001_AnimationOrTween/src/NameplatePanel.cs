/*
 * Drives a nameplate that tracks one game item and shows its name, flavour text, health bar and
 * affinity icon, with a scale tween when the player targets it. Start decides whether a health bar
 * is allowed, subscribes to the item's observable values and sizes the bar by enemy tier. Later
 * changes arrive through those observers. Visible changes are wrapped in SetStatic(false) and
 * SetStatic(true) on the panel's widgetsAreStatic flag. LateUpdate keeps the plate positioned over
 * the owner every frame.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using System;
using Photon.MmoDemo.Common;

[AddComponentMenu("Panels/Nameplate Panel")]
public sealed class NameplatePanel : MonoBehaviour
{
    [SerializeField] private float targetedScale = 1.3f, scaleTime = 0.2f;
    [SerializeField] private UISlider healthBar;
    [SerializeField] private GameObject barGroup;
    [SerializeField] private DrainingBar drainingBar;
    [SerializeField] private UISprite bossFrame;
    [SerializeField] private UILabel nameObject;
    [SerializeField] private UILabel flavorTextObject;
    [SerializeField] private iTween.EaseType scaleEaseType;
    [SerializeField] private ScreenspaceActorFollower actorFollower;
    [SerializeField] private ItemModelResponder owner;
    [SerializeField] private float healthBarOffsetWithFlavor = 12f;

    [SerializeField] private UISprite affinityIcon;
    /// <summary>
    /// Joined with the lowercased affinity enum name to form the sprite name.
    /// </summary>
    private readonly string affinityIconPrefix = "icon_affinity_";

    private string flavorText;
    private UIPanel mPanel;
    /// <summary>
    /// Guards against subscribing twice, and lets OnDestroy skip removal when Start never
    /// subscribed.
    /// </summary>
    private bool areObserversAdded = false;
    private bool isHealthBarAllowed = false;
    private bool isTargetedByPlayer = false;
    private float healthBarOffset = 0f;

    public ItemModelResponder Owner { get { return owner; } set { owner = value; } }

    public void Start()
    {
        // Must run before AddObservers, because AddObservers and RemoveObservers both read
        // isHealthBarAllowed to decide on the health observer, and both must see the same value.
        CacheIsHealthBarAllowed();

        SetNameText(string.Empty);
        SetFlavorText(string.Empty);
        IsHealthBarVisible = false;
        actorFollower.Target = Owner;

        name = "Nameplate: " + Owner.name;

        NGUIManager.SetActive(affinityIcon.gameObject, false);

        AddObservers();

        // The plate is reparented under the HUD.
        Util.AddExistingChild(GameController.Instance.UIManager.HUD.gameObject, gameObject);

        mPanel = gameObject.GetComponent<UIPanel>();
        // SetStatic does nothing until mPanel is cached, so the earlier setup calls leave the flag
        // untouched.
        SetStatic(true);
        SetupBarSize();
    }

    private void SetStatic(bool widgetsAreStatic)
    {
        if (mPanel == null)
        {
            return;
        }
        mPanel.widgetsAreStatic = widgetsAreStatic;
    }

    private void SetupBarSize()
    {

        // Friendly items get no boss frame and keep their existing bar scale.
        if (Owner.Item.Friendly)
        {
            bossFrame.enabled = false;
            return;
        }

        int tier = 0;

        if (Owner.Item.EnemyTier.HasBeenSet)
        {
            tier = Owner.Item.EnemyTier.Value;
        }

        float scale = 0.25f;
        var active = false;

        // The tier picks the bar scale: 0, 1, unset or any unlisted value give 0.15; 2 gives 0.25;
        // 3 gives 0.33; 10 gives 0.5 and turns on the boss frame.
        switch (tier)
        {
            case 0:
            case 1:
            default: scale = 0.15f; break;
            case 2: scale = 0.25f; break;
            case 3: scale = 0.33f; break;
            case 10: scale = 0.5f;
                active = true;
                break;
        }

        barGroup.transform.localScale = new Vector3(scale, scale, scale);
        bossFrame.enabled = active;
    }

    private void AddObservers()
    {
        if (areObserversAdded)
        {
            throw new System.InvalidOperationException("observers have already been added?");
        }

        Owner.Item.Text.AddObserver(OnNameChanged);
        Owner.Item.FlavorText.AddObserver(OnFlavorTextChanged);
        if (isHealthBarAllowed)
        {
            Owner.Item.Health.AddObserver(OnHealthChanged);
        }
        Owner.Item.AffinityType.AddObserver(OnAffinityChanged);

        areObserversAdded = true;
    }

    public void OnDestroy()
    {
        RemoveObservers();
    }

    private void RemoveObservers()
    {
        if (!areObserversAdded)
        {
            return;
        }
        Owner.Item.Text.RemoveObserver(OnNameChanged);
        Owner.Item.FlavorText.RemoveObserver(OnFlavorTextChanged);
        if (isHealthBarAllowed)
        {
            Owner.Item.Health.RemoveObserver(OnHealthChanged);
        }
        Owner.Item.AffinityType.RemoveObserver(OnAffinityChanged);

        areObserversAdded = false;
    }

    private void OnAffinityChanged(Item item)
    {
        SetStatic(false);

        // The icon name is updated only for hostile items with a set affinity other than None; the
        // icon object itself is activated in OnHealthChanged.
        if (ShouldShowAffinity)
        {
            affinityIcon.spriteName = affinityIconPrefix + item.AffinityType.Value.ToString().ToLower();
        }

        SetStatic(true);
    }

    private void OnNameChanged(Item item)
    {
        if (item.Type == 0)
        {
            SetNameText(item.Text.Value);
        }
        else
        {
            // Names are passed through PriroRex.String for every type except type 0, which is
            // shown as given.
            SetNameText(PriroRex.String(item.Text.Value));
        }
    }

    private void OnFlavorTextChanged(Item item)
    {
        string text = item.FlavorText.Value;
        if (String.IsNullOrEmpty(text))
        {
            SetFlavorText(string.Empty);
        }
        else
        {
            var shouldLocalizeText = item.Type != 0;

            if (shouldLocalizeText)
            {
                SetFlavorText(PriroRex.String(text));
            }
            else
            {
                SetFlavorText(text);
            }
        }
    }

    private void OnHealthChanged(Item item)
    {
        SetStatic(false);
        // Visibility is recomputed on every health change, so the bar appears once a monster is
        // hurt and hides again at full health.
        IsHealthBarVisible = ShouldShowHealthBar;

        if (IsHealthBarVisible)
        {
            float maxHealth = (float)Owner.Item.MaxHealth.Value;
            if (maxHealth != 0f)
            {
                // The draining bar animates from the previous fraction to the new one; for
                // example, max 200, previous 150 and now 100 give 0.75 to 0.5. A max of 0 skips
                // the bar update.
                float lastPercent = Owner.Item.Health.LastValue / maxHealth;

                healthBar.value = Owner.Item.Health.Value / maxHealth;
                drainingBar.Drain(lastPercent, healthBar.value);
            }
        }

        if (ShouldShowAffinity)
        {
            if (!affinityIcon.gameObject.activeInHierarchy)
            {
                NGUIManager.SetActive(affinityIcon.gameObject, true);
            }
        }

        SetStatic(true);
    }

    private bool IsHealthBarVisible
    {
        get
        {
            return healthBar.gameObject.activeInHierarchy;
        }
        set
        {
            SetStatic(false);
            if (healthBar.gameObject.activeInHierarchy != value)
            {
                NGUIManager.SetActive(healthBar.gameObject, value);
            }
            SetStatic(true);
        }
    }

    private bool ShouldShowAffinity
    {
        get
        {
            return Owner.Item.AffinityType.HasBeenSet && Owner.Item.AffinityType.Value != Affinity.None && !Owner.Item.Friendly;
        }
    }

    private bool ShouldShowHealthBar
    {
        get
        {
            //If we are in a dungeon and are the boss, always show the health bar
            if (!Owner.Item.Friendly && Owner.Item.EnemyTier.HasBeenSet && Owner.Item.EnemyTier.Value == 10)
            {
                    return true;
            }

            // Outside the boss case, the bar needs the allowed flag, both health values set, a
            // nonzero max, and health below max.
            return isHealthBarAllowed && Owner.Item.Health.HasBeenSet && Owner.Item.MaxHealth.HasBeenSet && Owner.Item.MaxHealth.Value != 0 &&
                   Owner.Item.Health.Value < (float)Owner.Item.MaxHealth.Value;
        }
    }

    public void SetIsTargetedByPlayer(bool isTargeted)
    {
        // Repeating the current state is ignored, so the tween isn't restarted.
        if (isTargetedByPlayer == isTargeted)
        {
            return;
        }

        isTargetedByPlayer = isTargeted;

        if (isTargeted)
        {
            // Scales to targetedScale (1.3 by default) over scaleTime seconds, and back to 1 when
            // untargeted.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * targetedScale, "time", scaleTime, "easetype", scaleEaseType));
        }
        else
        {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", scaleTime, "easetype", scaleEaseType));
        }
    }

    public void LateUpdate()
    {
        actorFollower.FollowTarget();
    }

    public void SetNameText(string text)
    {
        SetStatic(false);
        // Names show only for friendly items that aren't mushrooms; anything else, or null text,
        // blanks the label.
        if (text != null && ShouldShowName)
        {
            nameObject.text = text;
        }
        else
        {
            nameObject.text = string.Empty;
        }
        SetStatic(true);
    }

    private bool ShouldShowName
    {
        get
        {
            //Bugfix for when the Item has already been removed from the game / the nameplate has been Destroyed
            return Owner != null && Owner.Item.Type != (int)ItemType.Mushroom && Owner.Item.Friendly;
        }
    }

    public void SetFlavorText(string prelocalizedText)
    {
        SetStatic(false);
        // An unchanged value returns early; the stored value starts as null, so the empty string
        // set in Start still gets through.
        if (prelocalizedText == flavorText)
        {
            return;
        }

        flavorText = prelocalizedText;

        if (!String.IsNullOrEmpty(prelocalizedText) && ShouldShowFlavorText)
        {
            // Shown flavour text is wrapped in angle brackets and moves the health bar to
            // healthBarOffsetWithFlavor (12 by default); no text puts the bar back at 0.
            flavorTextObject.text = "<" + prelocalizedText + ">";
            SetHealthBarOffset(healthBarOffsetWithFlavor);
        }
        else
        {
            flavorTextObject.text = string.Empty;
            SetHealthBarOffset(0f);
        }
        SetStatic(true);
    }

    private bool ShouldShowFlavorText
    {
        get
        {
            //Bugfix for when the Item has already been removed from the game / the nameplate has been Destroyed
            return Owner != null && Owner.Item.Type != (int)ItemType.Mushroom;
        }
    }
 

    private void CacheIsHealthBarAllowed()
    {
        // A health bar is allowed only inside a dungeon, for hostile monsters and for training
        // dummies whether friendly or not.
        isHealthBarAllowed = GameController.IsInDungeon &&
                             Owner != null &&
                             Owner.Item != null &&
                             ((Owner.Item.Type == (int)ItemType.Monster && !Owner.Item.Friendly) || 
                              Owner.Item.Type == (int)ItemType.DojoTrainingDummy);
    }

    private void SetHealthBarOffset(float offset)
    {
        SetStatic(false);
        // An offset within float tolerance of the current one is not reapplied.
        if (Mathf.Approximately(offset, healthBarOffset))
        {
            return;
        }

        healthBarOffset = offset;
        if (healthBar == null)
        {
            return;
        }

        Vector3 localPosition = healthBar.cachedTransform.localPosition;
        // Only the y of the bar's local position changes.
        float y = offset;
        localPosition.Set(localPosition.x, y, localPosition.z);
        healthBar.cachedTransform.localPosition = localPosition;
        SetStatic(true);
    }
}
