// Replaces NGUI: UIToggle, a checkbox or, with a group number, one option of a radio group. Keeps its state, shows it on its active sprite and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    public static List<UIToggle> list = new List<UIToggle>();

    /// <summary>The toggle whose onChange list is running (null otherwise).</summary>
    public static UIToggle current;

    /// <summary>Toggles with the same non-zero group are exclusive.</summary>
    public int group = 0;
    public UIWidget activeSprite;
    public bool startsActive = false;
    /// <summary>Whether a grouped toggle may be switched off leaving none on.</summary>
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool isOn = true;
    bool started;

    /// <summary>NGUI's older name for startsActive.</summary>
    public bool startsChecked
    {
        get { return startsActive; }
        set { startsActive = value; }
    }

    /// <summary>
    /// The state. Before Start, setting it only sets the starting state; a grouped toggle can't
    /// be switched off directly unless optionCanBeNone.
    /// </summary>
    public bool value
    {
        get { return started ? isOn : startsActive; }
        set
        {
            if (!started)
            {
                startsActive = value;
            }
            else if (group == 0 || value || optionCanBeNone)
            {
                Set(value);
            }
        }
    }

    /// <summary>The toggle that is on in the group, or null.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle toggle in list)
        {
            if (toggle != null && toggle.group == group && toggle.value)
            {
                return toggle;
            }
        }
        return null;
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Start()
    {
        isOn = !startsActive;
        started = true;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }

    void Set(bool state)
    {
        if (!started)
        {
            startsActive = state;
            return;
        }
        if (isOn == state)
        {
            return;
        }
        if (group != 0 && state)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other != null && other.group == group)
                {
                    other.Set(false);
                }
            }
        }
        isOn = state;
        if (activeSprite != null)
        {
            activeSprite.alpha = state ? 1f : 0f;
        }
        UIToggle before = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = before;
    }
}
