/*
 * Fills a two-tab friends list: one grid for Facebook friends and one for Game Center players,
 * each entry completed with game name, guild and leaderboard rank from the game server. For each
 * network the flow is: get the friend list (from FacebookUtil, or fake data in the editor), store
 * it and mark the list step DONE, seed a SocialFriendData per friend, subscribe to the server's
 * data events and request the extra fields, then build one item from itemPrefab per returned id.
 * Two pairs of status fields gate these steps and decide when the shared wait spinner may be
 * hidden. OnOpen clears both grids and starts the flows; outside the editor it starts only the
 * Facebook one, and only with a valid session.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using UnityEngine;

public class SocialFriendsPanel : NGPanel
{
	[SerializeField]
	private GameObject itemPrefab;
	
	[SerializeField]
	private UIScrollView facebookScrollView;
	[SerializeField]
	private UIPanel facebookScrollPanel;
	[SerializeField]
	private GameObject facebookScrollGroup;
	[SerializeField]
	private UIGrid facebookItemContainer;
	
	[SerializeField]
	private UIScrollView gameCenterScrollView;
	[SerializeField]
	private UIPanel gameCenterScrollPanel;
	[SerializeField]
	private GameObject gameCenterScrollGroup;
	[SerializeField]
	private UIGrid gameCenterItemContainer;
	
	[SerializeField]
	private UIPanel popupRenderingPanel;
	
	[SerializeField]
	private GameObject facebookLoggedOutGroup;
	
	[SerializeField]
	private UILabel subHeader;
	
	[SerializeField]
	private GameObject scrollAreaBackgroundWithTabs;
	[SerializeField]
	private GameObject scrollAreaBackgroundNoTabs;
	
	[SerializeField]
	private GameObject facebookTabIcon;
	[SerializeField]
	private GameObject gameCenterTabIcon;
	
	/// <summary>
	/// Counts of items built by the last PopulateFriendsData for each network; their sum drives the
	/// sub-header.
	/// </summary>
	private int numFacebookFriends;
	private int numGameCenterFriends;
	
	private bool isLoggedInToFacebook;
	
	/// <summary>
	/// Facebook id to name, rebuilt on each successful friend-list reply; its keys are the ids sent
	/// to the server for extra data.
	/// </summary>
	Dictionary<string, string> facebookIdToName = new Dictionary<string, string>();
	List<GameCenterPlayer> gameCenterFriends = new List<GameCenterPlayer>();
	
	/// <summary>
	/// Per-network entries keyed by social id, seeded before the server request and completed by
	/// PopulateFriendsData with the reply's fields.
	/// </summary>
	Dictionary<string, SocialFriendData> facebookFriendsData = new Dictionary<string, SocialFriendData>();
	Dictionary<string, SocialFriendData> gameCenterFriendsData = new Dictionary<string, SocialFriendData>();
	
	
	/// <summary>
	/// Progress of an asynchronous step; NONE and DONE both count as not in flight.
	/// </summary>
	enum GetFriendStatus
	{
		NONE,
		RETRIEVING,
		DONE,
	}
	
	/// <summary>
	/// Status of fetching the friend list itself; while it is RETRIEVING the data step for that
	/// network will not start.
	/// </summary>
	GetFriendStatus gameCenterStatus = GetFriendStatus.NONE;
	GetFriendStatus facebookStatus = GetFriendStatus.NONE;
	
	/// <summary>
	/// Status of the server request for extra friend data; the wait spinner is hidden only when
	/// neither of these is RETRIEVING.
	/// </summary>
	GetFriendStatus gameCenterDataStatus = GetFriendStatus.NONE;
	GetFriendStatus facebookDataStatus = GetFriendStatus.NONE;
	
	private enum TabGroup
	{
		TabFacebook,
		TabGameCenter
	}
	
	private TabGroup _currentTabGroup;
	private TabGroup CurrentTabGroup
	{
		// Setting the tab switches which grid is visible and shows the Facebook login prompt only
		// on the Facebook tab while logged out; it does not reload any data.
		set
		{
			_currentTabGroup = value;
			facebookScrollGroup.SetActive(_currentTabGroup == TabGroup.TabFacebook);
			gameCenterScrollGroup.SetActive(_currentTabGroup == TabGroup.TabGameCenter);
			facebookLoggedOutGroup.SetActive(CurrentTabGroup == TabGroup.TabFacebook && !isLoggedInToFacebook);
			
			// Support tab updates for iOS/Editor
			if (Application.isEditor || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				facebookTabIcon.SetActive(_currentTabGroup == TabGroup.TabFacebook);
				gameCenterTabIcon.SetActive(_currentTabGroup == TabGroup.TabGameCenter);
			}
		}
		get
		{
			return _currentTabGroup;
		}
	}
	
	
	/// <summary>
	/// Starts in the no-tabs layout; OnOpen switches to the tabbed layout on iOS and in the editor.
	/// </summary>
	void Awake()
	{
		ShowTabGroup(false);
	}


    /// <summary>
    /// Locks the controller while the panel is shown and releases it when hidden, before the base
    /// class handles the change.
    /// </summary>
    protected override void OnVisibilityChanged()
    {
        SetControllerLock(Visible);
        
        base.OnVisibilityChanged();
    }
	
	#region Event Handlers

	public void OnCloseButtonClicked()
	{
		OnCloseButtonPressed();
	}

    public void OnOpen()
	{
		// Only the list statuses and counts are reset here; the data statuses keep their last
		// values.
		gameCenterStatus = GetFriendStatus.NONE;
		facebookStatus = GetFriendStatus.NONE;

		numFacebookFriends = 0;
		numGameCenterFriends = 0;


		// Items from a previous opening are destroyed so each opening rebuilds both grids from
		// scratch.
		facebookScrollView.ResetPosition();
		Util.DestroyAndDetachAllChildren(facebookItemContainer.gameObject);
		facebookItemContainer.Reposition();
		
		gameCenterScrollView.ResetPosition();
		Util.DestroyAndDetachAllChildren(gameCenterItemContainer.gameObject);
		gameCenterItemContainer.Reposition();
		
		// Support tab updates for iOS/Editor
		if (Application.isEditor || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ShowTabGroup(true);	
			}
		
		CurrentTabGroup = TabGroup.TabFacebook;		
		
		
		// In the editor both networks are simulated: 20 fake friends each are fed straight into
		// the same success handlers the real services call, so the whole pipeline runs without
		// Facebook or Game Center.
		if (Application.isEditor)
		{
			SetUpFacebookLogInStatus(true);
			// Create fake Facebook friend data
			List<FacebookFriend> tempFacebookList = new List<FacebookFriend>();
			for (int i = 0; i < 20; ++i)
			{
				// Ids are random numbers from 0 to 100 as text, and the same text serves as the
				// name.
				string s = (UnityEngine.Random.value * 100).ToString();
				FacebookFriend friend = new FacebookFriend()
				{
					id = s,
					name = s
				};
				tempFacebookList.Add(friend);
			}
			GetFacebookFriendsCompleted(tempFacebookList);
			
			// Create fake GameCenter data
			List<GameCenterPlayer> arrayListOfPlayers = new List<GameCenterPlayer>();
			for (int i = 0; i < 20; ++i)
			{
				string s = "gc" + (UnityEngine.Random.value * 100).ToString();
				Dictionary<string, object> friendDict = new Dictionary<string, object>();
				friendDict.Add("playerId", s);
				friendDict.Add("alias", s);
				friendDict.Add("displayName", s);
				friendDict.Add("isFriend", true);
				GameCenterPlayer newPlayer = new GameCenterPlayer(friendDict);
				arrayListOfPlayers.Add(newPlayer);
			}
			OnGetGameCenterFriendsSuccess(arrayListOfPlayers);
		}
		else if (FacebookUtil.IsSessionValid())
		{
			GetFacebookFriends();	
		}
		else
		{
			SetUpFacebookLogInStatus(false);	
		}
		// PopulateFriendsData calls this again after each grid is filled, once the counts are
		// known.
		UpdateSubHeader();
	}
	
	private void ShowTabGroup(bool show)
	{
		scrollAreaBackgroundWithTabs.SetActive(show);
		scrollAreaBackgroundNoTabs.SetActive(!show);
		// The top offset is read before SetAnchor and written back after it, so the re-anchored
		// panel keeps its top inset against the new background.
		int logoutAnchorTop = facebookScrollPanel.topAnchor.absolute;
		facebookScrollPanel.SetAnchor(show ? scrollAreaBackgroundWithTabs : scrollAreaBackgroundNoTabs); 
		facebookScrollPanel.topAnchor.absolute = logoutAnchorTop;
		
		logoutAnchorTop = gameCenterScrollPanel.topAnchor.absolute;
		gameCenterScrollPanel.SetAnchor(show ? scrollAreaBackgroundWithTabs : scrollAreaBackgroundNoTabs); 
		gameCenterScrollPanel.topAnchor.absolute = logoutAnchorTop;
	}

	#endregion

	/// <summary>
	/// Marks the user logged in and the list step RETRIEVING before calling FacebookUtil, so a
	/// ready-check run meanwhile will not start the data request early; either Facebook callback
	/// hides the spinner again.
	/// </summary>
	private void GetFacebookFriends()
	{
		// Request friend list from Facebook
		SetUpFacebookLogInStatus(true);
		facebookStatus = GetFriendStatus.RETRIEVING;
		FacebookUtil.GetFriends(GetFacebookFriendsCompleted, GetFacebookFriendsFailure);	
		GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.FBGetFriends, 30, null);
	}
	
	/// <summary>
	/// Stores the login flag and refreshes the logged-out prompt with the same rule as the tab
	/// setter.
	/// </summary>
	private void SetUpFacebookLogInStatus(bool isLoggedIn)
	{
		isLoggedInToFacebook = isLoggedIn;
		facebookLoggedOutGroup.SetActive(!isLoggedInToFacebook && CurrentTabGroup == TabGroup.TabFacebook);
	}
	
	/// <summary>
	/// Counts both networks but only while logged in to Facebook; a total of exactly 1 uses the
	/// singular string and anything else, including 0, the plural, e.g. 3 Facebook plus 2 Game
	/// Center gives the plural with 5.
	/// </summary>
	private void UpdateSubHeader()
	{
		if (isLoggedInToFacebook)
		{
			int totalNumFriends = numFacebookFriends + numGameCenterFriends;
			if (totalNumFriends == 1)
			{
				subHeader.text = PriroRex.String("UI_X_FRIEND", new string[] { PriroRex.Number(totalNumFriends) });
			}
			else
			{
				subHeader.text = PriroRex.String("UI_X_FRIENDS", new string[] { PriroRex.Number(totalNumFriends) });
			}
		}
		else
		{
			subHeader.text = string.Empty;	
		}
	}
	
	/// <summary>
	/// On success the login flow goes on to fetch the friend list; on failure the logged-out prompt
	/// is shown.
	/// </summary>
	public void LogIntoFacebookClicked()
	{
		FacebookUtil.FacebookLogInAndUpgradeAccount(OnFBLogInSuccess, OnFBLogInFailure, this);
	}
	
	public void OnFacebookTabClicked()
	{
		CurrentTabGroup = TabGroup.TabFacebook;
	}
	
	public void OnGameCenterTabClicked()
	{
		CurrentTabGroup = TabGroup.TabGameCenter;
	}
	
	private void OnFBLogInSuccess()
	{
		// Unity reports a destroyed component as equal to null, so a callback that arrives after
		// the panel was destroyed only logs and returns; every callback below starts with the same
		// guard.
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for OnFBLogInSuccess callback");	
			return;
		}
		GetFacebookFriends();	
	}
	
	private void OnFBLogInFailure()
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for OnFBLogInFailure callback");	
			return;
		}
		SetUpFacebookLogInStatus(false);	
	}
	
	/// <summary>
	/// The list step is still marked DONE and the data step runs, using whatever ids
	/// facebookIdToName already holds, since it is not cleared on this path.
	/// </summary>
	private void GetFacebookFriendsFailure(string reason)
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for GetFacebookFriendsFailure callback");	
			return;
		}
		Debug.Log("GetFacebookFriendsFailure: " + reason);
		facebookStatus = GetFriendStatus.DONE;
		GameController.Instance.UIManager.HideWaitSpinner();	
		GetFacebookFriendsGuildsIfReady();
	}
	
	/// <summary>
	/// Replaces the id map with the new list, then runs the data step; Dictionary.Add throws if the
	/// list repeats an id.
	/// </summary>
	private void GetFacebookFriendsCompleted(List<FacebookFriend> result)
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for GetFacebookFriendsSuccess callback");	
			return;
		}
		Debug.Log("GetFacebookFriendsCompleted: " + result.Count + " friends");
		facebookIdToName.Clear();
		// Set before the ready-check below, which would skip the data request while the status is
		// RETRIEVING.
		facebookStatus = GetFriendStatus.DONE;
		GameController.Instance.UIManager.HideWaitSpinner();
		foreach(FacebookFriend friend in result)
		{
			facebookIdToName.Add(friend.id, friend.name);	
		}
		GetFacebookFriendsGuildsIfReady();
	}
	
	private void OnGetGameCenterFriendsFailure()
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for OnGetGameCenterFriendsFailure callback");	
			return;
		}
		Debug.Log("OnGetGameCenterFriendsFailure");
		gameCenterStatus = GetFriendStatus.DONE;
		GetGameCenterFriendsGuildsIfReady();
	}
	
	/// <summary>
	/// Keeps the player list as given and starts the Game Center data step; this path does not
	/// touch the spinner.
	/// </summary>
	private void OnGetGameCenterFriendsSuccess(List<GameCenterPlayer> players)
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for OnGetGameCenterFriendsSuccess callback");	
			return;
		}
		Debug.Log("OnGetGameCenterFriendsSuccess: " + players.Count + " friends found");
		gameCenterStatus = GetFriendStatus.DONE;
		
		gameCenterFriends = players;
		GetGameCenterFriendsGuildsIfReady();
	}
	
	/// <summary>
	/// Subscribes before issuing the request so the reply cannot be missed. Any earlier subscription
	/// is removed first, and the success and failure handlers both unsubscribe.
	/// </summary>
	void GetFacebookFriendsData()
	{
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataReceived -= GetFacebookFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataFailure -= GetFacebookFriendsDataFailure;
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataReceived += GetFacebookFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataFailure += GetFacebookFriendsDataFailure;
		// Entries from an earlier request are dropped so each id can be added again without a
		// duplicate-key error.
		facebookFriendsData.Clear();
		if (Application.isEditor)
		{
			List<string> editorSocialIds = new List<string>();
			List<string> editorGuildNames = new List<string>();
			List<string> editorGuildIds = new List<string>();
			List<string> editorGameNames = new List<string>();
			List<int> editorRanks = new List<int>();
			int guildIndex = 0;
			foreach(KeyValuePair<string,string> kvp in facebookIdToName)
			{
				// Every third fake friend has no guild: the counter goes 1, 2, 3, so friends 1 and
				// 2 get Editor Guild and friend 3 gets an empty guild name and id.
				string guildName = ((++guildIndex) % 3 == 0 ? string.Empty : "Editor Guild");
				string guildId = (guildIndex % 3 == 0 ? string.Empty : "Editor Guild");
				editorSocialIds.Add(kvp.Key);
				editorGameNames.Add(kvp.Value);
				editorGuildNames.Add(guildName);
				editorGuildIds.Add(guildId);
				editorRanks.Add(0);
                var friend = new SocialFriendData
                {
                    name = kvp.Value,
                    gameName = kvp.Value,
                    guildName = guildName,
                    guildId = guildId
                };
                facebookFriendsData.Add(kvp.Key, friend);
			}
			// The editor reply is built from the same parallel arrays the server event carries and
			// handed straight to the success handler, which also unsubscribes.
			GetFacebookFriendsDataSuccess(new SocialFriendsEventArgs(editorSocialIds.ToArray(), editorGuildNames.ToArray(), editorGuildIds.ToArray(), editorGameNames.ToArray(), editorRanks.ToArray()));
			return;
		}
		else
		{
			foreach(KeyValuePair<string, string> kvp in facebookIdToName)
			{
                // Each entry starts with the name and a small Facebook avatar URL; game name,
                // guild and rank come from the server reply.
                var friend = new SocialFriendData
                {
                    name = kvp.Value,
                    iconURL = SocialFriendItem.MakeFacebookAvatarImageURL(kvp.Key,SocialFriendItem.IconType.small)
                };
                facebookFriendsData.Add(kvp.Key, friend);
			}
			
			// With no friends nothing is sent and the status is NONE, so the Game Center handlers
			// treat Facebook as finished when deciding on the spinner; the event subscriptions
			// stay in place.
			if(facebookIdToName.Count() > 0)
			{
				Operations.GetFacebookFriendsData(facebookIdToName.Keys.ToList());
				facebookDataStatus = GetFriendStatus.RETRIEVING;
			}
			else
			{
				facebookDataStatus = GetFriendStatus.NONE;
			}
		}
	}
	
	/// <summary>
	/// Same steps as GetFacebookFriendsData for Game Center players keyed by playerId; the server
	/// path uses the player's local photo path as a file URL, and the request sends the keys of
	/// gameCenterFriendsData.
	/// </summary>
	void GetGameCenterFriendsData()
	{
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataReceived -= GetGameCenterFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataFailure -= GetGameCenterFriendsDataFailure;
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataReceived += GetGameCenterFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataFailure += GetGameCenterFriendsDataFailure;
		gameCenterFriendsData.Clear();
		if (Application.isEditor)
		{
			List<string> editorSocialIds = new List<string>();
			List<string> editorGuildNames = new List<string>();
			List<string> editorGuildIds = new List<string>();
			List<string> editorGameNames = new List<string>();
			List<int> editorRanks = new List<int>();
			int guildIndex = 0;
			foreach(GameCenterPlayer player in gameCenterFriends)
			{
				string guildName = ((++guildIndex) % 3 == 0 ? string.Empty : "Editor Guild");
				string guildId = (guildIndex % 3 == 0 ? string.Empty : "Editor Guild");
				editorSocialIds.Add(player.playerId);
				editorGameNames.Add(player.displayName);
				editorGuildIds.Add(string.Empty);
				editorGuildNames.Add(guildName);
				editorRanks.Add(0);
				var friend = new SocialFriendData
				{
					name = player.displayName,
					gameName = player.displayName,
					guildName = guildName,
					guildId = guildId
				};
				gameCenterFriendsData.Add(player.playerId, friend);
			}
			GetGameCenterFriendsDataSuccess(new SocialFriendsEventArgs(editorSocialIds.ToArray(), editorGuildNames.ToArray(), editorGuildIds.ToArray(), editorGameNames.ToArray(), editorRanks.ToArray()));
			return;
		}
		else
		{
			foreach(GameCenterPlayer player in gameCenterFriends)
			{
				var friend = new SocialFriendData
				{
					name = player.displayName,
					iconURL = "file://"+player.profilePhotoPath
				};
				gameCenterFriendsData.Add(player.playerId, friend);
			}
			
			if(gameCenterFriends.Count() > 0)
			{
				Operations.GetGameCenterFriendsData(gameCenterFriendsData.Keys.ToList());
				gameCenterDataStatus = GetFriendStatus.RETRIEVING;
			}
			else
			{
				gameCenterDataStatus = GetFriendStatus.NONE;
			}
		}
	}
	 
	/// <summary>
	/// Starts the data step unless the friend list is still RETRIEVING; NONE and DONE both pass.
	/// </summary>
	private void GetFacebookFriendsGuildsIfReady()
	{
		if(facebookStatus == GetFriendStatus.NONE || facebookStatus == GetFriendStatus.DONE)
		{
			GetFacebookFriendsData();
		}
	}
	
	private void GetGameCenterFriendsGuildsIfReady()
	{
		if(gameCenterStatus == GetFriendStatus.NONE || gameCenterStatus == GetFriendStatus.DONE)
		{
			GetGameCenterFriendsData();
		}
	}
	
	/// <summary>
	/// Unsubscribes both handlers, marks the data step NONE and hides the spinner only if the Game
	/// Center request is not still running; no items are added.
	/// </summary>
	private void GetFacebookFriendsDataFailure()
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for GetFacebookFriendsDataFailure callback");	
			return;
		}
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataReceived -= GetFacebookFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataFailure -= GetFacebookFriendsDataFailure;	
		facebookDataStatus = GetFriendStatus.NONE;
		if (gameCenterDataStatus == GetFriendStatus.DONE || gameCenterDataStatus == GetFriendStatus.NONE)
		{
			GameController.Instance.UIManager.HideWaitSpinner();
		}
		Debug.LogError("Failed to get friends data from the server");
	}
	
	private void GetGameCenterFriendsDataFailure()
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for GetGameCenterFriendsDataFailure callback");	
			return;
		}
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataReceived -= GetGameCenterFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataFailure -= GetGameCenterFriendsDataFailure;		
		gameCenterDataStatus = GetFriendStatus.NONE;	
		
		if (facebookDataStatus == GetFriendStatus.DONE || facebookDataStatus == GetFriendStatus.NONE)
		{
			GameController.Instance.UIManager.HideWaitSpinner();
		}
		Debug.LogError("Failed to get friends data from the server");
	}
	
	
	/// <summary>
	/// Hides the spinner only when the other network's data step is not RETRIEVING, then fills the
	/// Facebook grid from the reply.
	/// </summary>
	private void GetFacebookFriendsDataSuccess(SocialFriendsEventArgs eventArgs)
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for GetFacebookFriendsDataSuccess callback");	
			return;
		}
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataReceived -= GetFacebookFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.FacebookFriendsDataFailure -= GetFacebookFriendsDataFailure;	
		facebookDataStatus = GetFriendStatus.DONE;
		if (gameCenterDataStatus == GetFriendStatus.DONE || gameCenterDataStatus == GetFriendStatus.NONE)
		{
			GameController.Instance.UIManager.HideWaitSpinner();
		}
		PopulateFriendsData(eventArgs, facebookFriendsData, facebookScrollView, facebookItemContainer, ref numFacebookFriends);
	}
	
	private void GetGameCenterFriendsDataSuccess(SocialFriendsEventArgs eventArgs)
	{
		if (this == null)
		{
			Debug.LogError("SocialFriendsPanel is NULL for GetGameCenterFriendsDataSuccess callback");	
			return;
		}
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataReceived -= GetGameCenterFriendsDataSuccess;
		GameController.Instance.Game.ServerEvents.GameCenterFriendsDataFailure -= GetGameCenterFriendsDataFailure;	
		gameCenterDataStatus = GetFriendStatus.DONE;
		if (facebookDataStatus == GetFriendStatus.DONE || facebookDataStatus == GetFriendStatus.NONE)
		{
			GameController.Instance.UIManager.HideWaitSpinner();
		}
		PopulateFriendsData(eventArgs, gameCenterFriendsData, gameCenterScrollView, gameCenterItemContainer, ref numGameCenterFriends);
	}
	
	/// <summary>
	/// Copies the reply's parallel arrays into the entries by index and builds one item per
	/// returned id; each id must already be a key of friendsData, or the lookup throws.
	/// </summary>
	private void PopulateFriendsData(SocialFriendsEventArgs eventArgs, Dictionary<string, SocialFriendData> friendsData, UIScrollView scrollView, UIGrid itemContainer, ref int friendCount)
	{
		// The count is of ids in the reply, not of local friends, e.g. 20 friends with 15 ids
		// returned gives 15.
		friendCount = 0;
		var widgetParent = popupRenderingPanel.transform;
		int count = eventArgs.socialIds.Length;
		for (int idx = 0; idx < count; ++idx)
		{
			string id = eventArgs.socialIds[idx];
			friendsData[id].gameName = eventArgs.gameNames[idx];
			friendsData[id].guildName = eventArgs.guildNames[idx];
			friendsData[id].guildId = eventArgs.guildIds[idx];
			friendsData[id].leaderboardRank = eventArgs.leaderboardRanks[idx];

			++friendCount;
			// Items are parented to the grid but receive the popup rendering panel's transform
			// through Init.
			var newItemObj = NGUITools.AddChild(itemContainer.gameObject, itemPrefab);
			var newItem = newItemObj.GetComponent<SocialFriendItem>();
			newItem.Init(widgetParent, friendsData[id]);
		}
		UpdateSubHeader();
		
		// Grid repositioning is flagged for NGUI to apply, the scroll view is reset and the scroll
		// bar refresh is deferred.
		itemContainer.repositionNow = true;
		scrollView.ResetPosition();
		DelayedUpdateScrollBar(scrollView);
	}
}
