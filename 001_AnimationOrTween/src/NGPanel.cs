using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Base of the NGUI panels. NGUIManager creates one instance per registered panel type, calls
/// Initialize and shows or hides it through Visible as panels are pushed and popped; panels that
/// live inside another prefab (HUD parts) are used without Initialize.
/// </summary>
public class NGPanel : MonoBehaviour
{
    /// <summary>Panels holding the controller lock; player input stays paused while any does.</summary>
    private static int controllerLockCount;

    private NGUIManager manager;
    private bool holdsControllerLock;

    /// <summary>
    /// Active state of the panel's game object. Every set raises OnVisibilityChanged, even when the
    /// state does not change, so a panel pushed right after creation still gets its show call.
    /// </summary>
    public bool Visible
    {
        get { return gameObject.activeSelf; }
        set
        {
            NGUITools.SetActive(gameObject, value);
            OnVisibilityChanged();
        }
    }

    /// <summary>The manager that created the panel, else the game's one.</summary>
    protected NGUIManager nguiManager
    {
        get { return manager != null ? manager : GameController.Instance.UIManager; }
    }

    public void Initialize(NGUIManager nguiManager)
    {
        this.manager = nguiManager;
    }

    /// <summary>Called after each set of Visible; read Visible for the new state.</summary>
    protected virtual void OnVisibilityChanged()
    {
    }

    protected virtual void OnDestroyNGPanel()
    {
        // A panel destroyed while shown must not leave the player's input paused.
        SetControllerLock(false);
    }

    private void OnDestroy()
    {
        OnDestroyNGPanel();
    }

    /// <summary>Pops the panel when it is the top menu, else only hides it.</summary>
    protected virtual void ClosePanel()
    {
        if (nguiManager != null && nguiManager.PeekMenu() == this)
        {
            nguiManager.PopMenu();
        }
        else
        {
            Visible = false;
        }
    }

    protected virtual void OnCloseButtonPressed()
    {
        DoOnClose();
    }

    protected void DoOnClose()
    {
        ClosePanel();
    }

    /// <summary>Overridden by a panel that hears of the connection dropping (ConnectionPanel).</summary>
    public virtual void OnDisconnected(StatusCode statusCode)
    {
    }

    /// <summary>
    /// Locks (pauses) or releases the player's input for this panel. Input is paused while at least
    /// one panel holds the lock; locking again re-applies the pause.
    /// </summary>
    protected void SetControllerLock(bool locked)
    {
        if (locked != holdsControllerLock)
        {
            holdsControllerLock = locked;
            controllerLockCount += locked ? 1 : -1;
        }
        else if (!locked)
        {
            return;
        }

        InputController input = GameController.Instance != null ? GameController.Instance.InputController : null;
        if (input != null)
        {
            input.SetPaused(controllerLockCount > 0);
        }
    }

    /// <summary>Updates the scroll bars one frame later, once the new content has its bounds.</summary>
    protected void DelayedUpdateScrollBar(UIScrollView scrollView)
    {
        StartCoroutine(UpdateScrollBarNextFrame(scrollView));
    }

    private IEnumerator UpdateScrollBarNextFrame(UIScrollView scrollView)
    {
        yield return null;
        if (scrollView != null)
        {
            scrollView.UpdateScrollbars(true);
        }
    }
}
