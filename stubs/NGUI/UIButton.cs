// Replaces NGUI: UIButton. Keeps whether it is enabled, shows its normal or disabled sprite on its object's sprite, and runs its onClick list when UICamera sends it OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
    /// <summary>Set while a button's onClick list runs: a click that the list itself causes is not run.</summary>
    static bool clicking;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] string spriteWhenNormal;
    [SerializeField] string spriteWhenDisabled;

    bool normalTaken;

    /// <summary>
    /// Whether the button reacts: enabled, and its collider (if it has one) enabled. Headless
    /// objects often have no collider, so here a button without one counts as enabled, and
    /// disabling it disables the component.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider c = collider;
            return c == null || c.enabled;
        }
        set
        {
            Collider c = collider;
            if (c != null)
            {
                c.enabled = value;
            }
            else
            {
                enabled = value;
            }
            ShowState();
        }
    }

    /// <summary>The sprite shown while enabled (at first, the one the object's sprite shows).</summary>
    public string normalSprite
    {
        get { TakeNormalSprite(); return spriteWhenNormal; }
        set
        {
            TakeNormalSprite();
            spriteWhenNormal = value;
            ShowState();
        }
    }

    /// <summary>The sprite shown while disabled (the normal one if none).</summary>
    public string disabledSprite
    {
        get { return spriteWhenDisabled; }
        set
        {
            spriteWhenDisabled = value;
            ShowState();
        }
    }

    void TakeNormalSprite()
    {
        if (normalTaken)
        {
            return;
        }
        normalTaken = true;
        UISprite sprite = GetComponent<UISprite>();
        if (string.IsNullOrEmpty(spriteWhenNormal) && sprite != null)
        {
            spriteWhenNormal = sprite.spriteName;
        }
    }

    void ShowState()
    {
        TakeNormalSprite();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = !isEnabled && !string.IsNullOrEmpty(spriteWhenDisabled) ? spriteWhenDisabled : spriteWhenNormal;
        }
    }

    protected virtual void Start()
    {
        ShowState();
    }

    protected virtual void OnClick()
    {
        if (!clicking && isEnabled)
        {
            clicking = true;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                clicking = false;
            }
        }
    }
}
