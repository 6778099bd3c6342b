using System;
using UnityEngine;

using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;


/**
 * A tutorial will encapsulate the tutorial information and logic for a certain scenario.
 * E.g. The combat screen tutorial will lay out and demonstrate the basics of combat to
 * the users.
 */
public abstract class Tutorial : MonoBehaviour
{
	// Public member data
	[SerializeField] public bool continuesToNext;

	/// <summary>
	/// These are fractions of the screen used as relative anchor offsets; for example, 0.05 of a
	/// 1000-pixel width is 50 pixels.
	/// </summary>
	const float horizontalRelativeOffset = 0.05f;
	const float topVerticalRelativeOffset = 0.13f;
	const float bottomRelativeVerticalOffset = 0.09f;
	const float moveTweenTime = 0.5f;


	// Protected member data
	protected GameObject               tutorialArrow;
	protected PopupDialogueBox         popupDialogueBox;

    private bool _tutorialIsActive;

    protected NGUIManager uiManager
    {
        get { return GameController.Instance.UIManager; }
    }

    public System.Action TutorialComplete;

    /// <summary>
    /// TutorialComplete fires only on an active-to-inactive change. The global flag is mirrored
    /// only when no tutorial is current or this one is current, so a background tutorial cannot
    /// overwrite it.
    /// </summary>
    public bool TutorialIsActive
    {
        get
        {
            return _tutorialIsActive;
        }
        protected set
        {
            if (value == false && _tutorialIsActive == true && TutorialComplete != null)
            TutorialComplete();

            _tutorialIsActive = value;
            if (TutorialManager.Instance.Current == null || TutorialManager.Instance.Current == this)
            {
                GameController.Instance.TutorialActive = _tutorialIsActive;
            }
        }
    }

    // Mark work-in-progress functionality as virtual, thus overrideable
    // Mark complete and will-not-need-to change functions as non-virtual, thus non-overrideable

	#region Tutorial methods

	/**
	 * Show the next part of the tutorial.
	 */
	public abstract void Run();

	/// <summary>
	/// The popup box is built once and reused, starting empty and off-screen. Init always marks the
	/// tutorial active.
	/// </summary>
	public virtual void Init()
	{
        if (popupDialogueBox == null)
        {
            popupDialogueBox = NGUITools.AddChild(uiManager.gameObject, TutorialManager.Instance.PopupDialogueBoxPrefab).GetComponent<PopupDialogueBox>();
            popupDialogueBox.SetPanelDepth(100);
            popupDialogueBox.SetPanelAlpha(1);
            popupDialogueBox.SetText(string.Empty);
            popupDialogueBox.SetAnchor(UIWidget.Pivot.BottomLeft, 0, 0, horizontalRelativeOffset, topVerticalRelativeOffset);
            popupDialogueBox.SetPanelEnabled(true);
            popupDialogueBox.SetButtonActive(false);
            popupDialogueBox.MoveOffScreen(UIWidget.Pivot.Left);
        }

        TutorialIsActive = true;
    }

    /// <summary>
    /// Destroys the popup and sets the tutorial inactive, which raises TutorialComplete if it was
    /// active.
    /// </summary>
    protected virtual void Cleanup()
    {
        if(popupDialogueBox != null)
        {
            Util.SmartDestroy(popupDialogueBox.gameObject);
            popupDialogueBox = null;
        }
        TutorialIsActive = false;
    }

    /// <summary>
    /// The key is built from the runtime type name, so renaming a subclass loses its saved
    /// completion.
    /// </summary>
    public string TutorialCompletePrefKey
    {
        get { return GetType().Name + "Completed"; }
	}

    //Move in a popup box from off-screen
    protected void MoveInPopupText(string text)
    {
        if (popupDialogueBox == null) return;
        popupDialogueBox.MoveIn(text, UIWidget.Pivot.Left, moveTweenTime, null);
    }

    // Move out the popup box to off-screen
    protected void MoveOutPopupText()
    {
        if (popupDialogueBox == null) return;
        popupDialogueBox.MoveOut(UIWidget.Pivot.Left, moveTweenTime, null);
    }

    // Fade in a popup box
    protected void FadeInPopupText(string text)
    {
        if (popupDialogueBox == null) return;
        popupDialogueBox.FadeIn(text, null);
    }

    //Fade out the popup box
    protected void FadeOutPopupText()
    {
        if (popupDialogueBox == null) return;
        popupDialogueBox.FadeOut(null);
    }

    //Adjust the location of the popup box
    protected void SetAnchor(UIWidget.Pivot pivot)
    {
        // Top pivots use the top vertical offset, bottom pivots the bottom one, and side pivots no
        // vertical offset. Center gets no offset at all.
        switch (pivot)
        {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.TopRight:
                popupDialogueBox.SetAnchor(pivot, 0, 0, horizontalRelativeOffset, topVerticalRelativeOffset);
                break;
            case UIWidget.Pivot.BottomLeft:
            case UIWidget.Pivot.Bottom:
            case UIWidget.Pivot.BottomRight:
                popupDialogueBox.SetAnchor(pivot, 0, 0, horizontalRelativeOffset, bottomRelativeVerticalOffset);
                break;
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.Right:
                popupDialogueBox.SetAnchor(pivot, 0, 0, horizontalRelativeOffset, 0);
                break;
            default:
                popupDialogueBox.SetAnchor(pivot, 0, 0, 0, 0);
                break;

        }
    }
	#endregion
}
