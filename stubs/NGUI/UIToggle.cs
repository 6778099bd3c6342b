// Replaces NGUI: UIToggle, a checkbox or, with a group number, one option of a radio group. Keeps its state and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    static List<UIToggle> list = new List<UIToggle>();

    /// <summary>The toggle whose onChange list is running (null otherwise).</summary>
    public static UIToggle current;

    /// <summary>Toggles with the same non-zero group are exclusive.</summary>
    public int group = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] bool onAtStart;
    bool isOn = true;
    bool started;

    /// <summary>Whether the toggle is on when it starts.</summary>
    public bool startsChecked
    {
        get { return onAtStart; }
        set { onAtStart = value; }
    }

    /// <summary>
    /// The state. Before Start, setting it only sets the starting state; a grouped toggle is switched
    /// off by switching on another of its group.
    /// </summary>
    public bool value
    {
        get { return started ? isOn : onAtStart; }
        set
        {
            if (!started)
            {
                onAtStart = value;
            }
            else if (group == 0 || value)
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

    /// <summary>The toggle takes its starting state and runs onChange for it, as for any change.</summary>
    void Start()
    {
        started = true;
        Apply(onAtStart);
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
            onAtStart = state;
            return;
        }
        if (isOn != state)
        {
            Apply(state);
        }
    }

    /// <summary>Takes the state (switching the rest of the group off) and runs onChange with current set to this toggle.</summary>
    void Apply(bool state)
    {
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
        UIToggle before = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = before;
    }
}
