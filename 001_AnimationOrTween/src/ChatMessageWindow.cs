/*
 * Shows guild chat in an NGUI panel that switches between a minimized strip and a full-screen view
 * with an input box. OnEnable subscribes to the server's chat events and requests messages. Every
 * event rebuilds the scroll table from GuildMessageCache, so the cache, not the event arguments,
 * decides what is shown. OnMinimized and OnFullscreen set CurrentState and lay out the background
 * and scroll panel from template widgets. OnKeyboardShow sizes the full-screen layout per platform
 * and keyboard. OnMinimized and OnKeyboardShow both end with a zero-delay Invoke of
 * ResizeMessages, which refits each label and sets scrolling and colliders from CurrentState.
 */
using ExitGames.Client.Photon;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System;
using UnityEngine;

public class ChatMessageWindow : MonoBehaviour
{
    /// <summary>
    /// Applied to chatInput in Start, so a typed message can hold at most 140 characters.
    /// </summary>
    private const int characterLimit = 140;
    [SerializeField]
    UILabel messagePrefab;

    [SerializeField]
    GameObject exitButton;

	[SerializeField]
    UIScrollView scrollView;
    [SerializeField]
    UITable scrollTable;
    [SerializeField]
    UIAnchor scrollTableAnchor;

    [SerializeField]
    UIAnchor backgroundAnchor;
    [SerializeField]
    UISprite chatInputBox;
    [SerializeField]
    UIInput chatInput;
    [SerializeField]
    UISprite background;
    [SerializeField]
    UIEventTrigger backgroundEventTrigger;
    [SerializeField]
    UIEventTrigger inputboxEventTrigger;
    [SerializeField]
    UIWidget minimizedTemplateBackground;
    [SerializeField]
    UIWidget fullScreenTemplateBackground;
    [SerializeField]
    UIWidget minimizedTemplateScrollView;
    [SerializeField]
    UIWidget fullScreenTemplateScrollView;
    [SerializeField]
    UIWidget fullScreenExternalTemplateScrollView;
    /// <summary>
    /// Nearest UIPanel among the parents, found lazily in OnEnable or in edit-mode OnFullscreen;
    /// OnKeyboardShow sizes the background from its width and height.
    /// </summary>
    private UIPanel cachedPanel;

    private bool WasDocked
    {
        get;
        set;
    }

    /// <summary>
    /// Only OnMinimized and OnFullscreen set this; ResizeMessages, the chat handlers and
    /// AddMessageToScrollview branch on it.
    /// </summary>
    public WindowState CurrentState { get; private set; }

    private void Start()
    {
        this.WasDocked = RenbedorUIInput.KeyboardIsDocked();
        // The listener is added at runtime so that selection changes on the input reach
        // OnInputSelected.
        UIEventListener inputCallbacks = this.chatInput.gameObject.AddComponent<UIEventListener>();
        inputCallbacks.onSelect += OnInputSelected;
        chatInput.characterLimit = characterLimit;

        // Runs last so the window always starts in the minimized layout with the character limit
        // already set.
        OnMinimized();
    }

    private void OnEnable()
    {
        if (cachedPanel == null)
        {
            cachedPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        }

        // Subscribed before MessageRequest below, so the reply to that request reaches
        // HandleGuildChatMessagesReceived; OnDisable removes both handlers.
        GameController.Instance.Game.ServerEvents.ChatMessage += HandleChatMessage;
        GameController.Instance.Game.ServerEvents.GuildChatMessagesReceived += this.HandleGuildChatMessagesReceived;
        this.MessageRequest();
    }

    private void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.ChatMessage -= HandleChatMessage;
        GameController.Instance.Game.ServerEvents.GuildChatMessagesReceived -= this.HandleGuildChatMessagesReceived;
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            // After resuming, the full-screen layout is recomputed, because OnKeyboardShow reads
            // the keyboard state at the moment it is called.
            if (this.CurrentState == WindowState.FullScreen)
            {
                this.OnKeyboardShow();
            }
        }
    }

    private void MessageRequest()
    {
        // The null test uses Unity's destroyed-object equality, so a destroyed or disabled window
        // sends no request.
        if (this == null || !this.enabled)
        {
            return;
        }
        // Fixed arguments 0 and 32; the answer arrives through the GuildChatMessagesReceived
        // event.
        Operations.GetGuildChatMessages(0, 32);
    }

    /// <summary>
    /// Resets to the minimized layout and rebuilds the rows from the cache without asking the
    /// server.
    /// </summary>
    public void Init()
    {
        this.OnMinimized();
        this.PopulateFromMessageCache();
    }

    [ContextMenu("Execute Minimized")]
    public void OnMinimized()
    {
        // Calls raised by a disabled UIEventTrigger are ignored; OnFullscreen disables both
        // triggers, and this method enables them again further down.
        if (UIEventTrigger.current != null && !UIEventTrigger.current.enabled)
        {
            return;
        }

        // When in edit mode, unassign the uiCamera of the Stretch component in background, so that it will use the scale size.
        if (!Application.isPlaying)
        {
            UIStretch component = background.GetComponent<UIStretch>();
            if (component)
            {
                component.uiCamera = null;
            }
        }
        // The background and input-box triggers are enabled again, the exit button is hidden, and
        // the background is anchored to the bottom edge.
        CurrentState = WindowState.Minimized;
        backgroundEventTrigger.enabled = true;
        inputboxEventTrigger.enabled = true;
        NGUIManager.SetActive(exitButton, false);
        backgroundAnchor.side = UIAnchor.Side.Bottom;

        // The anchor is forced to update only while the object is active in the hierarchy.
        if (this.gameObject.activeInHierarchy)
        {
            backgroundAnchor.ForceUpdate();
        }
        
        background.pivot = UIWidget.Pivot.Bottom;
        // Position and size are copied from the minimized template widget.
        background.cachedTransform.localPosition = minimizedTemplateBackground.cachedTransform.localPosition;
        background.SetDimensions(minimizedTemplateBackground.width, minimizedTemplateBackground.height);

        // The input box is hidden by alpha and a disabled label while its object stays active.
        chatInputBox.alpha = 0f;
        chatInput.label.enabled = false;

        // The scroll panel takes all four anchors of the minimized template, and the scrollbars
        // are then recalculated.
        CopyAnchors(this.scrollView.panel, this.minimizedTemplateScrollView);
        this.scrollView.UpdateScrollbars(true);

        // Launched from dungeon.
        if (GameController.Instance != null && GameController.Instance.UIManager.HUD.mode == HUD.Mode.Dungeon)
        {
            // In dungeon HUD mode the window is deactivated and the keyboard and resize steps are
            // skipped.
            NGUIManager.SetActive(this.gameObject, false);
            return;
        }
        if (!Application.isPlaying)
        {
            return;
        }
        RenbedorUIInput.KeyboardSetPersistence(false);
        this.chatInput.ManualDeselect();
        // A zero-delay Invoke runs ResizeMessages after this call returns rather than inside it.
        this.Invoke("ResizeMessages", 0f);
    }

    /// <summary>
    /// Replaces the target's four anchors with the source's and resolves them again; if either rect
    /// is null, nothing changes.
    /// </summary>
    private void CopyAnchors(UIRect target, UIRect source)
    {
        if (target == null || source == null)
        {
            return;
        }
        target.leftAnchor = source.leftAnchor;
        target.rightAnchor = source.rightAnchor;
        target.bottomAnchor = source.bottomAnchor;
        target.topAnchor = source.topAnchor;
        target.UpdateAnchors();
    }

    [ContextMenu("Execute Fullscreen")]
    public void OnFullscreen()
    {
        if (UIEventTrigger.current != null && !UIEventTrigger.current.enabled)
        {
            return;
        }
        // When in edit mode, unassign the uiCamera of the Stretch component in background, so that it will use the scale size.
        if (!Application.isPlaying)
        {
            UIStretch component = background.GetComponent<UIStretch>();
            if (component)
            {
                component.uiCamera = null;
            }
        }
        // Keyboard persistence is turned on and both triggers are disabled, so the guards at the
        // top of OnMinimized and OnFullscreen reject trigger events until the window is minimized
        // again.
        this.CurrentState = WindowState.FullScreen;
        RenbedorUIInput.KeyboardSetPersistence(true);
        backgroundEventTrigger.enabled = false;
        inputboxEventTrigger.enabled = false;
        NGUIManager.SetActive(exitButton, true);
        backgroundAnchor.side = UIAnchor.Side.Top;

        if (this.gameObject.activeInHierarchy)
        {
            backgroundAnchor.ForceUpdate();
        }
        
        background.pivot = UIWidget.Pivot.Top;
        // Unlike the minimized layout, only the size is taken from the template; the top-pivoted
        // background is placed at the origin under the top anchor.
        background.cachedTransform.localPosition = Vector3.zero;
        background.SetDimensions(fullScreenTemplateBackground.width, fullScreenTemplateBackground.height);

        // In edit mode the panel is found here and OnKeyboardShow runs at once, because no
        // keyboard is involved.
        if (!Application.isPlaying)
        {
            if (cachedPanel == null)
            {
                cachedPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            }
            OnKeyboardShow();
        }
        else
        {
            if (Application.isEditor)
            {
                // In the Editor, OnKeyboardShow is called through a zero-delay Invoke; on devices
                // only the input is selected here.
                this.Invoke("OnKeyboardShow", 0f);
            }
            chatInput.isSelected = true;
        }
    }

    public void OnExitButtonClicked()
    {
        this.OnMinimized();
    }

    /// <summary>
    /// Destroys every row and adds one row per cached message, in the order GetSortedMessages
    /// returns.
    /// </summary>
    private void PopulateFromMessageCache()
    {
        if (this.gameObject.activeInHierarchy)
        {
            scrollTableAnchor.ForceUpdate();
        }
        Util.DestroyAndDetachAllChildren(scrollTable.gameObject);
        foreach (var message in GuildMessageCache.Instance.GetSortedMessages())
        {
            // Age is measured against local DateTime.Now; a message sent 90 seconds ago gives a
            // TimeSpan of 1:30 for Util.PrettyPrint.
            TimeSpan elapsedTime = DateTime.Now.Subtract(message.Time);
            this.AddMessageToScrollview(message.Sender, Util.PrettyPrint(elapsedTime), message.Message);
        }
    }

	/// <summary>
	/// The event arguments are not read; the row is taken from the cache, as the existing comment
	/// notes.
	/// </summary>
	private void HandleChatMessage(ChatMessageEventArgs args)
    {
        if (this == null)
        {
            return;
        }
	    if (this.CurrentState == WindowState.Minimized)
        {
            // Force showing the NGUI out of bounds item
            this.scrollView.enabled = true;
            this.scrollView.UpdatePosition();
        }
        // The line said is in the cache already (GameController adds it first).
        this.PopulateFromMessageCache();
        // The scroll view is disabled again, so a minimized window keeps its non-scrolling state
        // after the rebuild.
        if (this.CurrentState == WindowState.Minimized)
        {
            this.scrollView.UpdatePosition();
            this.scrollView.enabled = false;
        }
	}

    /// <summary>
    /// The same enable, rebuild and disable bracket as HandleChatMessage; messages and serverTime
    /// are not read, and the cache supplies the rows.
    /// </summary>
    private void HandleGuildChatMessagesReceived(string[] messages, DateTime serverTime)
    {
        if (this == null)
        {
            return;
        }
        if (this.CurrentState == WindowState.Minimized)
        {
            // Force showing the NGUI out of bounds item
            this.scrollView.enabled = true;
            this.scrollView.UpdatePosition();
        }
        this.PopulateFromMessageCache();
        if (this.CurrentState == WindowState.Minimized)
        {
            this.scrollView.UpdatePosition();
            this.scrollView.enabled = false;
        }
    }

    private void AddMessageToScrollview(string name, string time, string message)
    {
        // Without a panel there is no width to fit the label to, so no row is added.
        if (scrollView.panel == null)
        {
            return;
        }
        GameObject newMessageObj = NGUITools.AddChild(scrollTable.gameObject, messagePrefab.gameObject);
        if (newMessageObj == null)
        {
            Debug.LogError("Could not add a message prefab to the scroll table");
            return;
        }
        var messageText = newMessageObj.GetComponent<UILabel>();
        if (messageText == null)
        {
            Debug.LogError("Could not retrieve message label");
            return;
        }
        // NGUI color tags: time "2m", name "player1" and text "hi" give "[888888]2m[-]
        // [ff1fff]player1[-] hi".
        messageText.text = String.Format("[888888]{0}[-] [ff1fff]{1}[-] {2}", time, name, message);
        messageText.width = (int) scrollView.panel.width;
        Collider c = messageText.collider;
        if (c != null)
        {
            // Rows take input only in full screen; ResizeMessages applies the same rule when the
            // state changes.
            c.enabled = this.CurrentState == WindowState.FullScreen;
        }
        // The table is repositioned and the scroll view reset after each added row, so a rebuild
        // of n messages repositions n times.
        scrollTable.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Refits every row to the current panel width and applies the scrolling and collider rules for
    /// CurrentState.
    /// </summary>
    private void ResizeMessages()
    {
        foreach (Transform msg in scrollTable.transform)
        {
            if (msg == null)
            {
                // A null child ends the whole method at once, including the steps after the loop;
                // a child without a UILabel is only skipped.
                return;
            }
            UILabel messageText = msg.GetComponent<UILabel>();
            if (messageText == null)
            {
                continue;
            }
            messageText.width = (int)scrollView.panel.width;
            Collider c = messageText.collider;
            if (c != null)
            {
                c.enabled = this.CurrentState == WindowState.FullScreen;
            }
        }

        this.scrollTable.Reposition();

        if (this.gameObject.activeInHierarchy)
        {
            scrollTableAnchor.ForceUpdate();
        }

        if (this.CurrentState == WindowState.Minimized)
        {
            // When minimized, the position is updated while scrolling is still enabled, then
            // scrolling is disabled and the scrollbar hidden; full screen does the reverse.
            this.scrollView.UpdatePosition();
            this.scrollView.enabled = false;
            this.scrollView.verticalScrollBar.gameObject.SetActive(false);
        }
        else if (this.CurrentState == WindowState.FullScreen)
        {
            this.scrollView.enabled = true;
            this.scrollView.verticalScrollBar.gameObject.SetActive(true);
            this.scrollView.UpdatePosition();
        }
    }

    /// <summary>
    /// Picks the input-box visibility, scroll template and background size by platform. Editor:
    /// input shown, external template, full width and 60% height, so a 1024x768 panel gives
    /// 1024x461. iPhone with an external keyboard: full panel size. Other platforms: full width and
    /// 45% height.
    /// </summary>
    public void OnKeyboardShow()
    {
        if (Application.isEditor)
        {
            this.chatInputBox.alpha = 1f;
            this.chatInput.label.enabled = true;
            this.chatInputBox.gameObject.SetActive(true);
            this.CopyAnchors(this.scrollView.panel, this.fullScreenExternalTemplateScrollView);
            this.scrollView.verticalScrollBar.backgroundWidget.bottomAnchor = fullScreenExternalTemplateScrollView.bottomAnchor;
            this.scrollView.verticalScrollBar.backgroundWidget.UpdateAnchors();
            this.scrollView.UpdateScrollbars(true);

            background.width = Mathf.RoundToInt(cachedPanel.width);
            background.height = Mathf.RoundToInt(cachedPanel.height * 0.6f);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
            if (RenbedorUIInput.KeyboardIsExternal())
            {
                this.chatInputBox.alpha = 1f;
                this.chatInput.label.enabled = true;
                this.chatInputBox.gameObject.SetActive(true);
                this.CopyAnchors(this.scrollView.panel, this.fullScreenExternalTemplateScrollView);
                this.scrollView.verticalScrollBar.backgroundWidget.bottomAnchor = fullScreenExternalTemplateScrollView.bottomAnchor;
                this.scrollView.verticalScrollBar.backgroundWidget.UpdateAnchors();
                this.scrollView.UpdateScrollbars(true);

                background.width = Mathf.RoundToInt(cachedPanel.width);
                background.height = Mathf.RoundToInt(cachedPanel.height);
            }
            else
            {
                // With the on-screen keyboard the input box stays hidden and the plain full-screen
                // template is used.
                this.chatInputBox.alpha = 0f;
                this.chatInput.label.enabled = false;
                this.chatInputBox.gameObject.SetActive(true);
                this.CopyAnchors(this.scrollView.panel, this.fullScreenTemplateScrollView);
                this.scrollView.verticalScrollBar.backgroundWidget.bottomAnchor = fullScreenTemplateScrollView.bottomAnchor;
                this.scrollView.verticalScrollBar.backgroundWidget.UpdateAnchors();
                this.scrollView.UpdateScrollbars(true);
                
                if (RenbedorUIInput.KeyboardIsDocked())
                {
                    // Screen pixels are converted to panel units: an area of 640x216 on a 640x1136
                    // screen with a 640x1136 panel gives 640 wide and (1 - 216/1136) x 1136 = 920
                    // high.
                    Rect inputBoxRect = this.chatInput.area;
                    background.width = Mathf.RoundToInt(inputBoxRect.width / Screen.width * cachedPanel.width);
                    background.height = Mathf.RoundToInt((1f - inputBoxRect.height / Screen.height) * cachedPanel.height);
                }
                else
                {
                    background.width = Mathf.RoundToInt(cachedPanel.width);
                    background.height = Mathf.RoundToInt(cachedPanel.height);
                }
            }
		}
		else
		{
            background.width = Mathf.RoundToInt(cachedPanel.width);
            background.height = Mathf.RoundToInt(cachedPanel.height * 0.45f);
		}
        // After the panel anchors update, the rows are resized through the same deferred
        // ResizeMessages as OnMinimized.
        this.scrollView.panel.UpdateAnchors();
        this.Invoke("ResizeMessages", 0f);
    }

    private void OnInputSelected(GameObject go, bool selected)
    {
        if (selected)
        {
            // Selecting left-aligns the label; deselecting minimizes the window in the Editor
            // only, and the label is redrawn in both cases.
            chatInput.label.alignment = NGUIText.Alignment.Left;
        }
        else if (Application.isEditor)
        {
            OnMinimized();
        }

        chatInput.UpdateLabel();
    }

    public void OnInputSubmit()
    {
        // NGUI symbol codes are stripped before sending, and the field is cleared before the
        // operation goes out.
        string text = NGUIText.StripSymbols(chatInput.value);
        chatInput.value = null;
        Operations.SendChatMessage(text);
        if (Application.isEditor)
        {
            // In the Editor, deselecting here leads through OnInputSelected to OnMinimized.
            chatInput.isSelected = false;
        }
        // Asks the server for messages again; the reply rebuilds the rows from the cache.
        this.MessageRequest();
    }

    public void OnInputCanceled()
    {
        // Cancelling only clears the text; the layout stays as it is.
        chatInput.value = null;
    }

    /// <summary>
    /// The two layouts CurrentState can take.
    /// </summary>
    public enum WindowState
    {
        Minimized,
        FullScreen
    }
}
