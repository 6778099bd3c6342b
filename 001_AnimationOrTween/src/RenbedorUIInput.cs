/*
 * Extends NGUI's UIInput with an optional persistent on-screen keyboard mode. The static Keyboard
 * methods wrap private helpers that return fixed results here: persistence reads as false, and the
 * keyboard counts as docked, not visible and not external. While persistence is set, losing
 * selection does not deselect the input. Update copies the keyboard text into value when it
 * changes, submits unless the keyboard reports a cancel, and then raises onCancel.
 * KeyboardShowObserver raises onKeyboardShow and onKeyboardHide around the time the keyboard is
 * active.
 */
using UnityEngine;

public class RenbedorUIInput : UIInput
{
    /// <summary>
    /// The field is static, so one setting covers every input; OnSelect reads it.
    /// </summary>
    static bool persistence = false;
    private string mCached = string.Empty;

    // iOS
    static private void _keyboardSetPersistence(bool setting) {
        persistence = false;
    }

    // iOS
    static private bool _keyboardGetPersistence() {
        return false;
    }

    // iOS
    static private void _keyboardClearDone() {
    }

    // iOS
    static private bool _keyboardIsDocked() {
        return true;
    }
    
    // iOS
    static private bool _keyboardIsVisible() {
        return false;
    }
    
    // iOS
    static private bool _keyboardIsExternal() {
        return false;
    }

    /// <summary>
    /// The field read by OnSelect is stored here, and the setting is also passed on to the helper.
    /// </summary>
    public static void KeyboardSetPersistence(bool setting) {
        persistence = setting;
        _keyboardSetPersistence(setting);
    }

    public static bool KeyboardGetPersistence() {
        return _keyboardGetPersistence();
    }
    
    public static bool KeyboardIsDocked() {
        return _keyboardIsDocked();
    }
    
    public static bool KeyboardIsVisible() {
        return _keyboardIsVisible();
    }

    public static bool KeyboardIsExternal() {
        return _keyboardIsExternal();
    }

    /// <summary>
    /// Logic contained within this function can be swapped out by subclasses to modify its behaviour.
    /// </summary>

    protected override void OnSelect (bool isSelected)
    {
        // While persistence is on, deselection is ignored, so the input stays selected and keeps
        // reading the keyboard in Update.
        if (isSelected) OnSelectEvent();
        else {
            if (persistence){
                return;
            }
            OnDeselectEvent();
        }
    }
    
    /// <summary>
    /// Update the keyboard and the label.
    /// </summary>
    
    protected override void Update ()
    {
        if (mKeyboard != null && isSelected)
        {
            string text = mKeyboard.text;

            // The cache stops value from being reassigned every frame; only text that has changed
            // is copied.
            if (mCached != text)
            {
                mCached = text;
                this.value = text;
            }

            if (mKeyboard.done) 
            {
                // The cancel flag is saved before mKeyboard may be set to null below, so onCancel
                // can still be raised afterwards.
                var wasCanceled = mKeyboard.wasCanceled;

                // Not all platforms support cancelling
                if (!mKeyboard.wasCanceled)
                {
                    Submit();
                }
                // The helper above returns false, so this takes the else branch: the keyboard
                // reference is dropped and the input deselected.
                if (KeyboardGetPersistence()){
                    _keyboardClearDone();
                }else{
                    mKeyboard = null;
                    isSelected = false;
                }
                // Clearing the cache makes the next keyboard's first text count as a change.
                mCached = string.Empty;
                if (wasCanceled) {
                    // current is set around the callbacks so that handlers can read which input
                    // raised them.
                    current = this;
                    EventDelegate.Execute(onCancel);
                    current = null;
                }
            }
        }
    }
    
    protected override System.Collections.IEnumerator KeyboardShowObserver ()
    {
        yield return new WaitForEndOfFrame();

        // On Android the show event fires once, one frame after the keyboard opens. Elsewhere it
        // fires only after KeyboardIsVisible reports true while the keyboard is active.
        if (Application.platform == RuntimePlatform.Android) 
        {
            current = this;
            EventDelegate.Execute(onKeyboardShow);
            current = null;
        } 
        else 
        {
            while (mKeyboard != null && mKeyboard.active) 
            {
                if (KeyboardIsVisible()) 
                {
                    current = this;
                    EventDelegate.Execute(onKeyboardShow);
                    current = null;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        // Waits until the keyboard closes or is dropped, then raises the hide event once.
        while (mKeyboard != null && mKeyboard.active) 
        {
            yield return new WaitForEndOfFrame();
        }

        current = this;
        EventDelegate.Execute(onKeyboardHide);
        current = null;
    }
}
