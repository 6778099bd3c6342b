// Replaces NGUI: UIButton. Keeps its enabled state and the sprite of each state, and runs its onClick list when UICamera sends it OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    /// <summary>The button whose onClick list is running (null otherwise).</summary>
    public static UIButton current;

    /// <summary>The object whose sprite shows the state (this object if not set).</summary>
    public GameObject tweenTarget;
    public string hoverSprite;
    public string pressedSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] string spriteWhenNormal;
    [SerializeField] string spriteWhenDisabled;

    State currentState = State.Normal;
    UISprite sprite;
    bool initialised;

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
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    public State state
    {
        get { return currentState; }
    }

    public string normalSprite
    {
        get { Init(); return spriteWhenNormal; }
        set
        {
            Init();
            spriteWhenNormal = value;
            SetState(currentState);
        }
    }

    public string disabledSprite
    {
        get { return spriteWhenDisabled; }
        set
        {
            spriteWhenDisabled = value;
            SetState(currentState);
        }
    }

    void Init()
    {
        if (initialised)
        {
            return;
        }
        initialised = true;
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        sprite = tweenTarget.GetComponent<UISprite>();
        if (string.IsNullOrEmpty(spriteWhenNormal) && sprite != null)
        {
            spriteWhenNormal = sprite.spriteName;
        }
    }

    /// <summary>Shows the state's sprite (the normal one if the state has none).</summary>
    public void SetState(State s)
    {
        Init();
        currentState = s;
        if (sprite == null)
        {
            return;
        }
        string name = s == State.Hover ? hoverSprite : s == State.Pressed ? pressedSprite : s == State.Disabled ? spriteWhenDisabled : null;
        sprite.spriteName = string.IsNullOrEmpty(name) ? spriteWhenNormal : name;
    }

    protected virtual void Start()
    {
        SetState(isEnabled ? State.Normal : State.Disabled);
    }

    protected virtual void OnHover(bool isOver)
    {
        if (isEnabled)
        {
            SetState(isOver ? State.Hover : State.Normal);
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            SetState(isPressed ? State.Pressed : State.Normal);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}
