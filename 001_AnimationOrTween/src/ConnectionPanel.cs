/*
 * Drives the connection screen: it starts a connection on its own or shows the play and Facebook
 * buttons, and turns server failure events into message boxes. Whenever the panel becomes visible,
 * it loads the server type, content hosts, custom address and user name from PlayerPrefs.
 * ConnectToServer fixes the content hosts for the chosen server type, saves all the settings back,
 * and passes the address from GetServerAddress to GameController. The Connecting flag blocks
 * repeated attempts, and the popup buttons clear it. The UserAlreadyConnected flag lets the
 * disconnect that follows that event pass without a second message box.
 */
using System;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using UnityEngine;

[AddComponentMenu("Panels/Connection Panel")]
public class ConnectionPanel : NGPanel
{
	[SerializeField]
	private UILabel ClientVersionNumber;
	[SerializeField]
	private GameObject FacebookButton;
	[SerializeField]
    private GameObject PlayButton;

	/// <summary>
	/// These strings are the stored PlayerPrefs keys; renaming one loses the value already saved
	/// under it.
	/// </summary>
	private const string ServerTypePrefsKey = "serverType";
	private const string BundleTypePrefsKey = "bundleType";
	private const string DefinitionTypePresKey = "definitionType";
	private const string ServerAddressPrefsKey = "address";
    public const string UserNamePrefsKey = "username";

    /// <summary>
    /// Stored in PlayerPrefs as its integer value, so reordering the members changes what saved
    /// settings mean.
    /// </summary>
    private enum ServerType
    {
        QA,
        Live,
        ExternalDev,
        InternalDev,
        Custom,
        localhost,
    }

	/// <summary>
	/// When true, OnDisconnected shows the buttons instead of an error box; this class never sets
	/// it.
	/// </summary>
	public bool SuppressConnectionErrorMessages
	{
		get;
		set;
	}

    /// <summary>
    /// Result returned from the server on login/register
    /// </summary>
    string LoginResult 
    { 
        get; 
        set; 
    }

	/// <summary>
    /// Whether or not the user is currently attempting to connect and/or load the game
    /// </summary>
    bool Connecting
    {
        get;
        set;
    }

    string DebugCustomServerAddress
    {
        get;
        set;
    }

    string DebugUserName
    {
        get;
        set;
    }

    ServerType ServerTypeSelection
    {
        get;
        set;
    }

	/// <summary>
	/// Set after the already-connected box is shown; OnDisconnected consumes and clears it.
	/// </summary>
	private bool UserAlreadyConnected;

    /// <summary>
    /// Connects automatically when GameController asks for a reconnect or the client has connected
    /// at least once before.
    /// </summary>
    private bool ShouldAutoConnect()
    {
        if (GameController.Instance.AutoReconnect)
        {
            return true;
        }

        return GameController.HasClientEverConnected;
    }

    void OnEnable()
    {
        // The six handlers added here are removed in OnDisable, so a disabled panel shows no
        // boxes.
        GameController.Instance.Game.ServerEvents.InvalidApiVersion += OnInvalidApiVersion;
        GameController.Instance.Game.ServerEvents.UserBanned += OnUserBanned;
		GameController.Instance.Game.ServerEvents.UserAlreadyConnected += OnUserAlreadyConnected;
		GameController.Instance.Game.ServerEvents.Disconnected += OnDisconnected;
        GameController.Instance.Game.ServerEvents.LoadbalanceDisconnected += OnLoadbalanceDisconnect;
		GameController.Instance.Game.ServerEvents.ServicesDown += OnServicesDown;

        ClientVersionNumber.color = new Color(1f, 1f, 1f, 0.33f);
        ClientVersionNumber.text = GameController.Instance.ClientVersion;

        // Music is lowered here and restored when ConnectToServer starts an attempt.
        AudioController.Instance.SetTemporaryMusicVolume(0.5f);

        // Both buttons stay hidden until the auto-connect path fails or the manual path shows
        // them.
        FacebookButton.SetActive(false);
        PlayButton.SetActive(false);

        if (ShouldAutoConnect())
        {
            // The zero-delay Invoke starts ConnectToServer after OnEnable returns.
            Invoke("ConnectToServer", 0.0f);
        }
        else
        {
            this.ShowButtons();

            // Perform first request
            GameController.Instance.TryShowServerMessages();
        }
    }

    void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.InvalidApiVersion -= OnInvalidApiVersion;
        GameController.Instance.Game.ServerEvents.UserBanned -= OnUserBanned;
		GameController.Instance.Game.ServerEvents.UserAlreadyConnected -= OnUserAlreadyConnected;
		GameController.Instance.Game.ServerEvents.Disconnected -= OnDisconnected;
        GameController.Instance.Game.ServerEvents.LoadbalanceDisconnected -= OnLoadbalanceDisconnect;
		GameController.Instance.Game.ServerEvents.ServicesDown -= OnServicesDown;
    }

    void ForceCorrectContentConfigurationForServerType()
    {
        // Sets both content hosts from the server type. Custom keeps the hosts loaded from
        // PlayerPrefs; Live and any value not listed get the live CDN; localhost uses different
        // settings for bundles and definitions.
        switch (this.ServerTypeSelection)
        {
            case ServerType.InternalDev:
                Util.BundleContentHost = Util.ContentPathConfiguration.DefaultInternalOrLocal;
                Util.DefinitionContentHost = Util.ContentPathConfiguration.DefaultInternalOrLocal;
                break;
            case ServerType.ExternalDev:
                Util.BundleContentHost = Util.ContentPathConfiguration.ForceExternalDev;
                Util.DefinitionContentHost = Util.ContentPathConfiguration.ForceExternalDev;
                break;
            case ServerType.QA:
                Util.BundleContentHost = Util.ContentPathConfiguration.ForceQaCDN;
                Util.DefinitionContentHost = Util.ContentPathConfiguration.ForceQaCDN;
                break;
            case ServerType.localhost:
                Util.BundleContentHost = Util.ContentPathConfiguration.DefaultInternalOrLocal;
                Util.DefinitionContentHost = Util.ContentPathConfiguration.ForceLocal;
                break;
            case ServerType.Custom:
                break;
            default:
                Util.BundleContentHost = Util.ContentPathConfiguration.ForceLiveCDN;
                Util.DefinitionContentHost = Util.ContentPathConfiguration.ForceLiveCDN;
                break;
        }
    }

	public override void OnDisconnected (StatusCode statusCode)
	{
		// Only the first disconnect after the already-connected event is skipped, because the flag
		// is cleared here.
		if (this.UserAlreadyConnected)
		{
			// If a server notification is shown, disconnections races are detected
			this.UserAlreadyConnected = false;
			return;
		}
		GameController.Instance.UIManager.HideProgressIndicator();
		if (!this.SuppressConnectionErrorMessages)
		{
			// The text is the maintenance message followed by the numeric status code; pressing OK
			// shows the buttons and requests server messages.
			GameController.Instance.UIManager.ShowMessageBox(
				PriroRex.String("UI_CONNECTION_FAILED"),
				PriroRex.String("UI_SERVER_MAINTENANCE_MESSAGE") + PriroRex.NumberDecimal((int)statusCode),
				PriroRex.String("UI_OK"),
				() =>
				{
					this.OnPopupOKPressed();
					GameController.Instance.TryShowServerMessages();
				}
			);
		}
		else
		{
			this.ShowButtons();
		}
	}

    void OnLoadbalanceDisconnect(int disconnectReason)
    {
        // Reason 1025 only brings the buttons back, with no box and without hiding the progress
        // indicator; any other reason shows a box ending in its number.
        if (disconnectReason == 1025)
        {
            ShowButtons();
        }
        else
        {
            GameController.Instance.UIManager.HideProgressIndicator();
            GameController.Instance.UIManager.ShowMessageBox(
                PriroRex.String("UI_CONNECTION_FAILED"),
                PriroRex.String("UI_SERVER_MAINTENANCE_MESSAGE") + PriroRex.NumberDecimal(disconnectReason),
                PriroRex.String("UI_OK"),
                () =>
                {
                    this.OnPopupOKPressed();
                    GameController.Instance.TryShowServerMessages();
                }
            );
        }
    }

    protected override void OnVisibilityChanged() 
    { 
        base.OnVisibilityChanged();
        // Settings are reloaded on each show, with InternalDev and FollowClientDebugConfiguration
        // as defaults, and any earlier attempt is cleared.
        if (Visible) 
        {
            this.ServerTypeSelection = (ServerType) PlayerPrefs.GetInt(ServerTypePrefsKey, (int)ServerType.InternalDev);
            Util.BundleContentHost = (Util.ContentPathConfiguration) PlayerPrefs.GetInt(BundleTypePrefsKey, (int)Util.ContentPathConfiguration.FollowClientDebugConfiguration);
            Util.DefinitionContentHost = (Util.ContentPathConfiguration) PlayerPrefs.GetInt(DefinitionTypePresKey, (int)Util.ContentPathConfiguration.FollowClientDebugConfiguration);
            this.DebugCustomServerAddress = PlayerPrefs.GetString(ServerAddressPrefsKey, "external-dev.example:29372");
            this.DebugUserName = PlayerPrefs.GetString(UserNamePrefsKey, string.Empty);
            this.Connecting = false;
        }
    }


	/// <summary>
	/// Same box pattern as OnDisconnected, without a code; OK also requests server messages.
	/// </summary>
	private void OnServicesDown()
	{
		GameController.Instance.UIManager.HideProgressIndicator();
		GameController.Instance.UIManager.ShowMessageBox(
			PriroRex.String("UI_CONNECTION_FAILED"),
			PriroRex.String("UI_SERVICES_DOWN"),
			PriroRex.String("UI_OK"),
			() =>
			{
				this.OnPopupOKPressed();
				GameController.Instance.TryShowServerMessages();
			}
		);
	}

	/// <summary>
	/// The button reads "update" and leads to OnPopupUpdatePressed instead of the OK handler.
	/// </summary>
	private void OnInvalidApiVersion()
	{
		GameController.Instance.UIManager.HideProgressIndicator();
		GameController.Instance.UIManager.ShowMessageBox(
			PriroRex.String("UI_CONNECTION_FAILED"),
			PriroRex.String("UI_GAME_CLIENT_OUTDATED"),
			PriroRex.String("UI_UPDATE"),
			OnPopupUpdatePressed
		);
	}

	/// <summary>
	/// OK only brings the buttons back; no server messages are requested.
	/// </summary>
	private void OnUserBanned()
	{
		GameController.Instance.UIManager.HideProgressIndicator();
		GameController.Instance.UIManager.ShowMessageBox(
			PriroRex.String("UI_CONNECTION_FAILED"),
			PriroRex.String("UI_USER_BANNED"),
			PriroRex.String("UI_OK"),
			this.OnPopupOKPressed
		);
	}

	private void OnUserAlreadyConnected()
	{
		GameController.Instance.UIManager.HideProgressIndicator();
		GameController.Instance.UIManager.ShowMessageBox(
			PriroRex.String("UI_CONNECTION_FAILED"),
			PriroRex.String("UI_SERVER_MAINTENANCE_MESSAGE") + PriroRex.NumberDecimal(GameConstants.DisconnectUserAlreadyConnected),
			PriroRex.String("UI_OK"),
			this.OnPopupOKPressed
		);
		// Set after the box is shown, so the disconnect expected next is absorbed by
		// OnDisconnected.
		this.UserAlreadyConnected = true;
	}

	/// <summary>
	/// Clears Connecting so the next press can start a new attempt.
	/// </summary>
	private void OnPopupOKPressed()
    {
        Connecting = false;
        this.ShowButtons();
    }

    private void OnPopupUpdatePressed()
    {
        Connecting = false;
        this.ShowButtons();

        // Opens the store page for iPhone or Android; other platforms only log.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID?mt=8");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID");
        }
        else
        {
            Debug.Log("No update url for platform: " + Application.platform);
        }
    }

    /// <summary>
    /// The play button is always shown. After an earlier connection, Facebook is hidden, play is
    /// centered at x = 0 and relabeled; otherwise Facebook appears only without a valid session.
    /// </summary>
    private void ShowButtons()
    {
        PlayButton.SetActive(true);
        if (GameController.HasClientEverConnected)
        {
            FacebookButton.SetActive(false);

            // Move play button to center since facebook is hidden.
            Vector3 newPos = PlayButton.transform.localPosition;
            newPos.x = 0;
            PlayButton.transform.localPosition = newPos;
            // Change button text for UX.
            UILabel ButtonText = PlayButton.GetComponentInChildren<UILabel>();
            if (ButtonText)
            {
                ButtonText.text = PriroRex.String("UI_PLAY");
            }
        }
        else
        {
            FacebookButton.SetActive(!FacebookUtil.IsSessionValid());
        }
    }

    public void OnForgetAccountButtonPressed()
    {
        GameController.Instance.ResetClientSecret();
    }

	public void OnConnectButtonPressed()
	{
		// Without a network connection, a box is shown and no attempt starts.
		if (!Util.IsConnected())
		{
			GameController.Instance.UIManager.HideProgressIndicator();
			GameController.Instance.UIManager.ShowMessageBox(
				PriroRex.String("UI_CONNECTION_FAILED"),
				PriroRex.String("UI_NO_INTERNET"),
				PriroRex.String("UI_OK"),
				this.OnPopupOKPressed
			);
			return;
		}
		this.ConnectToServer();
	}

	public void ConnectToServer()
    {
        // Mark local load time
        Analytics.SetTimeStamp(Analytics.GameLoadTimeStampKey);
        if (!Connecting)
        {
            Connecting = true;

            AudioController.Instance.RestoreMusicVolume();

            // The hosts are fixed before they are saved, so PlayerPrefs stores the values actually
            // used.
            this.ForceCorrectContentConfigurationForServerType();

			PlayerPrefs.SetInt(ServerTypePrefsKey, (int)this.ServerTypeSelection);
            PlayerPrefs.SetInt(BundleTypePrefsKey, (int)Util.BundleContentHost);
            PlayerPrefs.SetInt(DefinitionTypePresKey, (int)Util.DefinitionContentHost);
            PlayerPrefs.SetString(ServerAddressPrefsKey, this.DebugCustomServerAddress);
            PlayerPrefs.SetString(UserNamePrefsKey, this.DebugUserName);
            Debug.Log("Connecting to server type " + this.ServerTypeSelection + " with bundle content path type " + Util.BundleContentHost + " (base URL = " + Util.BundleUrl + ") and with definition content path type " + Util.DefinitionContentHost + " (base URL = " + Util.BaseDefinitionContentUrl + ")", this);

            GameController.Instance.ShowQuestScreenDuringLoading = false;
            GameController.Instance.UIManager.ShowProgressIndicator(PriroRex.String("UI_CONNECTING"),(int)ProgressIndicatorGUI.ConnectionType.Connect,0);
            // The debug user name is passed to GameController before the connect call that uses
            // the address.
            GameController.Instance.EditorLoginUserName = this.DebugUserName;
            GameController.Instance.ConnectToServer(this.GetServerAddress());
        }
    }

    public void OnFacebookButtonPressed()
    {
        // FacebookUtil receives ConnectToServer as its first callback and ShowButtons as its
        // third.
        FacebookUtil.FacebookLogin(this.ConnectToServer, null, this.ShowButtons);
    }

    private string GetServerAddress()
    {
		// Each named type maps to a fixed address. Custom returns the saved address, and any value
		// outside the enum logs an error and falls back to it.
		switch(ServerTypeSelection)
		{
			case ServerType.Live:
				return "live-server.example:29372";
			case ServerType.QA:
				return "qa-server.example:29372";
			case ServerType.ExternalDev:
				return "external-dev.example:29372";
			case ServerType.InternalDev:
				return "internal-dev.example:29372";
			case ServerType.localhost:
                return "127.0.0.1:29372";
			case ServerType.Custom:
                return this.DebugCustomServerAddress;
			default:
				Debug.LogError("unhandled server type request " + this.ServerTypeSelection, this);
                return this.DebugCustomServerAddress;
        }
    }

}
