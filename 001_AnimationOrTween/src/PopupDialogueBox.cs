/*
 * Drives a popup dialogue panel. It slides the panel in or out from the left or bottom edge or
 * fades its alpha, sets its text, icon, button and background height, and anchors it to a screen
 * pivot. Every move or fade clears canButtonPress, stores one completion callback and records the
 * running tween. OnTweenComplete then re-enables the button when a button object exists, clears
 * the tween and fires the stored callback once. As a result, OnButtonPress acts only after a tween
 * has completed since the last move, fade or MoveOffScreen.
 */
using System;
using UnityEngine;

public class PopupDialogueBox : MonoBehaviour 
{
    [SerializeField] private UIPanel mainPanel;
    [SerializeField] private UILabel mainLabel;
    [SerializeField] private UISprite backgroundSprite;
    [SerializeField] private UIAnchor backgroundAnchor;
    [SerializeField] private UISprite iconSprite;
    [SerializeField] private UILabel iconLabel;
    [SerializeField] private UILabel buttonLabel;
    [SerializeField] private GameObject buttonObj;
    [SerializeField] private AudioClip audioClipOnOpen;
    /// <summary>
    /// Seconds MoveIn waits before playing audioClipOnOpen.
    /// </summary>
    [SerializeField] private float audioClipDelay;

    /// <summary>
    /// Duration, in seconds, shared by FadeIn and FadeOut.
    /// </summary>
    private const float alphaTweenTime = 0.5f;
    private const float opaqueAlpha = 1.0f;
    private const float clearAlpha = 0.0f;

    private Action buttonCallback;
    /// <summary>
    /// Completion action for the current tween. Each move or fade replaces it, AddCallback appends
    /// to it, and OnTweenComplete clears it before invoking.
    /// </summary>
    private Action tweenCallback;
    private UITweener activeTween;
    /// <summary>
    /// False after every move, fade or MoveOffScreen; set true only by OnTweenComplete, and only
    /// when buttonObj is assigned.
    /// </summary>
    private bool canButtonPress;

    /// <summary>
    /// True from the start of a move or fade until OnTweenComplete clears activeTween.
    /// </summary>
    public bool HasActiveTween { get { return activeTween != null; } }
    public UIWidget.Pivot CurrentAnchor { get; private set; }

    public void OnButtonPress()
    {
        // Unity's overloaded equality makes a destroyed popup compare equal to null, so presses on
        // it are ignored.
        if (this == null || buttonCallback == null || !canButtonPress)
        {
            return;
        }
        buttonCallback();
    }

    public void SetPanelDepth(int depth)
    {
        mainPanel.depth = depth;
    }

    public void SetPanelEnabled(bool isVisible)
    {
        mainPanel.enabled = isVisible;
    }

    public void SetPanelAlpha(float alpha)
    {
        mainPanel.alpha = alpha;
    }

    /// <summary>
    /// Snaps the panel, with no tween, to one panel width left of or one panel height below the
    /// origin; a width of 800 gives x = -800. Other pivots log an error and leave the panel at
    /// zero.
    /// </summary>
    public void MoveOffScreen(UIWidget.Pivot offsetDirection)
    {
        canButtonPress = false;
        var startPosition = Vector3.zero;
        switch (offsetDirection)
        {
            case UIWidget.Pivot.Left:
                startPosition.x = -mainPanel.width;
                break;
            case UIWidget.Pivot.Bottom:
                startPosition.y = -mainPanel.height;
                break;
            default:
                Debug.LogError("Direction " + offsetDirection + " isn't yet supported");
                break;
        }
        transform.localPosition = startPosition;
    }

    /// <summary>
    /// Places the panel at the off-screen offset for the given edge and eases it to the local
    /// origin.
    /// </summary>
    public void MoveIn(string text, UIWidget.Pivot offsetDirection, float tweenTime, Action callback = null)
    {
        canButtonPress = false;
        tweenCallback = callback;

        mainLabel.text = text;

        var startPosition = Vector3.zero;
        switch (offsetDirection)
        {
            case UIWidget.Pivot.Left:
                startPosition.x = -mainPanel.width;
                break;
            case UIWidget.Pivot.Bottom:
                startPosition.y = -mainPanel.height;
                break;
            default:
                Debug.LogError("Direction isn't yet supported");
                break;
        }

        var targetTransform = transform;

        // The z value is read before the next line resets the position. The end point therefore
        // keeps the popup's existing depth, while the start point has z = 0.
        var endPosition = new Vector3(0.0f, 0.0f, targetTransform.localPosition.z);
        targetTransform.localPosition = startPosition;

        var tween = TweenPosition.Begin(gameObject, tweenTime, endPosition);
        tween.method = UITweener.Method.EaseInOut;
        tween.SetOnFinished(OnTweenComplete);
        activeTween = tween;

        // The sound is started by a coroutine after audioClipDelay seconds, independent of the
        // tween's timing.
        if (audioClipOnOpen != null)
        {
            StartCoroutine(PlayClipOnOpen());
        }
    }

    private System.Collections.IEnumerator PlayClipOnOpen()
    {
        yield return new WaitForSeconds(audioClipDelay);

        AudioController.PlayUiClip(audioClipOnOpen, 1.0f);
    }

    /// <summary>
    /// Eases from the current position to the off-screen offset. Unlike MoveIn, it leaves the text
    /// alone and targets z = 0.
    /// </summary>
    public void MoveOut(UIWidget.Pivot offsetDirection, float tweenTime, Action callback = null)
    {
        canButtonPress = false;
        tweenCallback = callback;

        var endPosition = Vector3.zero;
        switch (offsetDirection)
        {
            case UIWidget.Pivot.Left:
                endPosition.x = -mainPanel.width;
                break;
            case UIWidget.Pivot.Bottom:
                endPosition.y = -mainPanel.height;
                break;
            default:
                Debug.LogError("Direction " + offsetDirection + " isn't yet supported", this);
                break;
        }

        var tween = TweenPosition.Begin(gameObject, tweenTime, endPosition);
        tween.method = UITweener.Method.EaseInOut;
        tween.SetOnFinished(OnTweenComplete);
        activeTween = tween;
    }

    /// <summary>
    /// Sets the text and tweens the alpha to 1 over alphaTweenTime.
    /// </summary>
    public void FadeIn(string text, Action callback)
    {
        canButtonPress = false;
        tweenCallback = callback;

        mainLabel.text = text;
        var tween = TweenAlpha.Begin(gameObject, alphaTweenTime, opaqueAlpha);
        tween.SetOnFinished(OnTweenComplete);
        activeTween = tween;
    }

    public void FadeOut(Action callback)
    {
        canButtonPress = false;
        tweenCallback = callback;

        var tween = TweenAlpha.Begin(gameObject, alphaTweenTime, clearAlpha);
        tween.SetOnFinished(OnTweenComplete);
        activeTween = tween;
    }

    /// <summary>
    /// Chains an extra action onto the pending completion callback. A later MoveIn, MoveOut, FadeIn
    /// or FadeOut overwrites tweenCallback and discards anything added here.
    /// </summary>
    public void AddCallback(Action callback)
    {
        tweenCallback += callback;
    }

    private void OnTweenComplete()
    {
        if (this == null)
        {
            return;
        }

        if (buttonObj != null)
        {
            canButtonPress = true;
        }

        activeTween = null;
        if (tweenCallback == null)
        {
            return;
        }

        // The callback is cleared before it is invoked, so a callback that starts another tween
        // keeps its newly stored callback.
        Action temp = tweenCallback;
        tweenCallback = null;
        temp();
    }

    public void SetText(string text)
    {
        mainLabel.text = text;
    }

    /// <summary>
    /// Does nothing when no icon sprite is assigned; otherwise the sprite name is looked up from
    /// the icon factory by id.
    /// </summary>
    public void SetIconSprite(int iconId)
    {
        if (iconSprite == null)
        {
            return;
        }

        iconSprite.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(iconId);
    }

    /// <summary>
    /// A null or empty string hides the icon label instead of showing blank text.
    /// </summary>
    public void SetIconLabel(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            iconLabel.gameObject.SetActive(false);
        }
        else
        {
            iconLabel.gameObject.SetActive(true);
            iconLabel.text = text;
        }
    }

    /// <summary>
    /// Shows or hides the button and its label. The first time the button is shown, a one-second
    /// colour tween toward clear is added to the label so it pulses.
    /// </summary>
    public void SetButtonActive(bool isActive)
    {
        if (buttonObj == null)
        {
            return;
        }
    
        NGUITools.SetActive(buttonObj, isActive);
        NGUITools.SetActive(buttonLabel.gameObject, isActive);

        var buttonGameObject = buttonLabel.cachedGameObject;
        if (isActive && buttonGameObject.GetComponent<TweenColor>() == null)
        {
            // Create the tween if it hasn't been created yet.
            TweenColor tween = TweenColor.Begin(buttonGameObject, 1.0f, Color.clear);
            tween.method = UITweener.Method.EaseIn;
            // PingPong makes the tween run back and forth repeatedly rather than stopping at
            // clear.
            tween.style = UITweener.Style.PingPong;    
        }
    }

    public void SetButtonCallback(Action callback)
    {
        buttonCallback = callback;
    }

    /// <summary>
    /// Measures a dummy string of numLines lines of "|" in the label's font and size. The
    /// background height becomes that printed height plus the existing gap between background and
    /// label. Example: background 200 and label 150 give a gap of 50; three lines measuring 90.4 px
    /// round to 90, so the new height is 140. Zero or negative counts leave the height unchanged.
    /// </summary>
    public void SetHeightByNumLines(int numLines)
    {
        if (numLines <= 0)
        {
            return;
        }

        var text = "|";
        for (var i = 1; i < numLines; ++i)
        {
            text += "\n|";
        }

        var backgroundOffset = backgroundSprite.height - mainLabel.height;
        // NGUIText keeps static settings, so these must be loaded from this label, at scale 1,
        // before CalculatePrintedSize measures anything.
        NGUIText.dynamicFont = mainLabel.trueTypeFont;
        NGUIText.fontSize = mainLabel.fontSize;
        NGUIText.fontScale = 1;
        NGUIText.Update(true);
        var size = NGUIText.CalculatePrintedSize(text);
        var newHeight = backgroundOffset + (int)(size.y + 0.5f);
        backgroundSprite.height = newHeight;
    }

    /// <summary>
    /// Resets the local position, then points both the background's pivot and its anchor side at
    /// anchorPivot. Offsets are applied per axis and negated for right and top pivots, so positive
    /// values move away from that edge. Example: TopRight with pixel offsets 10 and 20 gives (-10,
    /// -20). A centred axis keeps its previous offsets.
    /// </summary>
    public void SetAnchor(UIWidget.Pivot anchorPivot, float horizontalPixelOffset, float verticalPixelOffset, float horizonalRelativeOffset, float verticalRelativeOffset)
    {
        CurrentAnchor = anchorPivot;

        transform.localPosition = Vector3.zero;
        backgroundSprite.pivot = anchorPivot;
        backgroundAnchor.side = ToSide(anchorPivot);

        switch (anchorPivot)
        {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.BottomLeft:
                backgroundAnchor.pixelOffset.x = horizontalPixelOffset;
                backgroundAnchor.relativeOffset.x = horizonalRelativeOffset;
                break;
            case UIWidget.Pivot.TopRight:
            case UIWidget.Pivot.Right:
            case UIWidget.Pivot.BottomRight:
                backgroundAnchor.pixelOffset.x = -horizontalPixelOffset;
                backgroundAnchor.relativeOffset.x = -horizonalRelativeOffset;
                break;
        }

        switch (anchorPivot)
        {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.TopRight:
                backgroundAnchor.pixelOffset.y = -verticalPixelOffset;
                backgroundAnchor.relativeOffset.y = -verticalRelativeOffset;
                break;
            case UIWidget.Pivot.BottomLeft:
            case UIWidget.Pivot.Bottom:
            case UIWidget.Pivot.BottomRight:
                backgroundAnchor.pixelOffset.y = verticalPixelOffset;
                backgroundAnchor.relativeOffset.y = verticalRelativeOffset;
                break;
        }

        // Applies the new anchor immediately rather than waiting for the anchor's own update.
        backgroundAnchor.ForceUpdate();
    }

    /// <summary>
    /// Maps each pivot to the same-named anchor side; an unlisted value falls back to Center.
    /// </summary>
    private static UIAnchor.Side ToSide(UIWidget.Pivot pivot)
    {
        switch(pivot) 
        {
        case UIWidget.Pivot.TopLeft:
            return UIAnchor.Side.TopLeft;
        case UIWidget.Pivot.Top:
            return UIAnchor.Side.Top;
        case UIWidget.Pivot.TopRight:
            return UIAnchor.Side.TopRight;
        case UIWidget.Pivot.Left:
            return UIAnchor.Side.Left;
        case UIWidget.Pivot.Center:
            return UIAnchor.Side.Center;
        case UIWidget.Pivot.Right:
            return UIAnchor.Side.Right;
        case UIWidget.Pivot.BottomLeft:
            return UIAnchor.Side.BottomLeft;
        case UIWidget.Pivot.Bottom:
            return UIAnchor.Side.Bottom;
        case UIWidget.Pivot.BottomRight:
            return UIAnchor.Side.BottomRight;
        default:
            return UIAnchor.Side.Center;
        }
    }
}
