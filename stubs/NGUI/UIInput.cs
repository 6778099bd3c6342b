// Replaces NGUI: UIInput, a text field: keeps its value, shows it (or the default text) on its label, and runs onChange and onSubmit. Includes the members the game added to its copy (onKeyboardShow, onKeyboardHide, onCancel, area, ManualDeselect, KeyboardShowObserver).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    /// <summary>The input whose event list is running (null otherwise).</summary>
    public static UIInput current;

    /// <summary>The input that has the selection.</summary>
    static UIInput selection;

    /// <summary>The on-screen keyboard, opened on phones when an input is selected.</summary>
    protected static TouchScreenKeyboard mKeyboard;

    public UILabel label;
    /// <summary>Maximum length of the value (0 = no limit).</summary>
    public int characterLimit = 0;
    /// <summary>Checks each typed character; returning 0 drops it.</summary>
    public OnValidate onValidate;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onKeyboardShow = new List<EventDelegate>();
    public List<EventDelegate> onKeyboardHide = new List<EventDelegate>();
    public List<EventDelegate> onCancel = new List<EventDelegate>();

    [SerializeField] string storedValue = "";
    string hintText = "";
    bool needsInit = true;

    /// <summary>Shown on the label while the value is empty and the input is not selected.</summary>
    public string defaultText
    {
        get { return hintText; }
        set
        {
            Init();
            hintText = value;
            UpdateLabel();
        }
    }

    public string value
    {
        get { return storedValue; }
        set
        {
            Init();
            if (value == null)
            {
                value = "";
            }
            if (characterLimit > 0 && value.Length > characterLimit)
            {
                value = value.Substring(0, characterLimit);
            }
            if (storedValue != value)
            {
                storedValue = value;
                if (isSelected && mKeyboard != null)
                {
                    mKeyboard.text = value;
                }
                UpdateLabel();
                ExecuteOnChange();
            }
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                UICamera.selectedObject = gameObject;
            }
            else if (isSelected)
            {
                UICamera.selectedObject = null;
            }
        }
    }

    /// <summary>The screen area the keyboard covers; headless no keyboard covers anything.</summary>
    public Rect area
    {
        get { return new Rect(0f, 0f, 0f, 0f); }
    }

    /// <summary>The label's text at start is the default text unless one was set.</summary>
    void Init()
    {
        if (needsInit && label != null)
        {
            needsInit = false;
            if (string.IsNullOrEmpty(hintText))
            {
                hintText = label.text;
            }
        }
    }

    protected virtual void Start()
    {
        Init();
        UpdateLabel();
    }

    public void UpdateLabel()
    {
        Init();
        if (label != null)
        {
            label.text = (string.IsNullOrEmpty(storedValue) && !isSelected) ? hintText : storedValue;
        }
    }

    /// <summary>Runs onSubmit with current set to this input.</summary>
    public void Submit()
    {
        if (NGUITools.GetActive(this) && current == null)
        {
            current = this;
            EventDelegate.Execute(onSubmit);
            current = null;
        }
    }

    void ExecuteOnChange()
    {
        if (current == null)
        {
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }

    /// <summary>The text with the characters onValidate refuses removed, cut to the limit.</summary>
    string Validate(string text)
    {
        if (onValidate == null)
        {
            return characterLimit > 0 && text.Length > characterLimit ? text.Substring(0, characterLimit) : text;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char ch in text)
        {
            if (characterLimit > 0 && sb.Length >= characterLimit)
            {
                break;
            }
            char c = onValidate(sb.ToString(), sb.Length, ch);
            if (c != 0)
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    /// <summary>UICamera sends OnSelect when the input gains or loses the selection.</summary>
    protected virtual void OnSelect(bool isSelected)
    {
        if (isSelected)
        {
            OnSelectEvent();
        }
        else
        {
            OnDeselectEvent();
        }
    }

    protected void OnSelectEvent()
    {
        selection = this;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mKeyboard = TouchScreenKeyboard.Open(storedValue);
            StartCoroutine(KeyboardShowObserver());
        }
        UpdateLabel();
    }

    protected void OnDeselectEvent()
    {
        if (selection != this)
        {
            return;
        }
        if (mKeyboard != null)
        {
            mKeyboard.active = false;
            mKeyboard = null;
        }
        selection = null;
        UpdateLabel();
    }

    /// <summary>Deselects even while a subclass keeps the selection on deselect.</summary>
    public void ManualDeselect()
    {
        if (UICamera.selectedObject == gameObject)
        {
            UICamera.selectedObject = null;
        }
        OnDeselectEvent();
    }

    /// <summary>Takes the keyboard's text; submits when the keyboard is done.</summary>
    protected virtual void Update()
    {
        if (mKeyboard != null && isSelected)
        {
            if (mKeyboard.text != storedValue)
            {
                value = Validate(mKeyboard.text);
            }
            if (mKeyboard.done)
            {
                bool canceled = mKeyboard.wasCanceled;
                if (!canceled)
                {
                    Submit();
                }
                mKeyboard = null;
                isSelected = false;
                if (canceled)
                {
                    current = this;
                    EventDelegate.Execute(onCancel);
                    current = null;
                }
            }
        }
    }

    /// <summary>Runs onKeyboardShow once the keyboard is up and onKeyboardHide when it goes.</summary>
    protected virtual IEnumerator KeyboardShowObserver()
    {
        yield return new WaitForEndOfFrame();
        current = this;
        EventDelegate.Execute(onKeyboardShow);
        current = null;
        while (mKeyboard != null && mKeyboard.active)
        {
            yield return new WaitForEndOfFrame();
        }
        current = this;
        EventDelegate.Execute(onKeyboardHide);
        current = null;
    }
}
