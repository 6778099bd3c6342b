using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

/// <summary>
/// Static helper class to perform Facebook actions and retrieval
/// Wraps the Prime31 Facebook plugin
/// </summary>
public static class FacebookUtil
{
	#region delegate
	private static bool hasAskedForPublishPermissions = false;
	
	private static Action facebookLoginSuccessCallback;
	private static Action facebookLoginFailedCallback;
	private static Action facebookLoginInfoReceivedCallback;

	private static Action facebookLoginAndUpgradeSuccessCallback;
	private static Action facebookLoginAndUpgradeFailureCallback;

	private static Action facebookReauthorizationPublishSuccessCallback;
	private static Action facebookReauthorizationPublishFailureCallback;

	private static Action dialogSuccessCallback;
	private static Action dialogFailedCallback;
	
	private static Action<List<FacebookFriend>> getFacebookFriendsCallback;
	private static Action<string> getFacebookFriendsFailedCallback;
	
	private static Action graphSuccessCallback;
	private static Action graphFailedCallback;
	
	private static Action<List<RequestData>> facebookRequestSuccessCallback;
	private static Action facebookRequestFailedCallback;
	
	private static Action facebookPostSuccess;
	private static Action facebookPostFailure;
	#endregion
	
	#region P31 Error Information
	public static P31Error CreateP31Error(string error)
	{
		P31Error errorObject = new P31Error();
		return errorObject;
	}
	#endregion
	
	#region Facebook Data
	public static string FacebookUserName
	{
		get { return facebookMe.username; }
	}
	
	public static string FacebookUserId
	{
		get { return facebookMe.id; }
	}
	
	public static string FacebookAccessToken
	{
		get { return FacebookCombo.getAccessToken(); }
	}
	
	private static FacebookMeResult facebookMe = new FacebookMeResult();
	#endregion
	
	#region Facebook Utils
	public static void Init()
	{
		FacebookCombo.init();
		if (IsSessionValid())
		{
			RequestUserInfo();
		}
	}
	
	public static bool IsSessionValid()
	{
		return FacebookCombo.isSessionValid();
	}
	
	public static bool HasPermission(string permission)
	{
		if (string.IsNullOrEmpty(permission))
			return false;
		
		List<object> myPermissions = FacebookCombo.getSessionPermissions();
		foreach (string p in myPermissions)
		{
			if (permission.Equals(p))
				return true;
		}
		return false;
	}
	
	public static void FacebookLogin(Action fbLoginSuccess, Action fbLoginFailed, Action fbLogInInfoReceived)
	{
		FacebookManager.sessionOpenedEvent += FacebookLoginSuccess;
		FacebookManager.loginFailedEvent += FacebookLoginFailed;
		facebookLoginSuccessCallback += fbLoginSuccess;
		facebookLoginFailedCallback += fbLoginFailed;
		facebookLoginInfoReceivedCallback += fbLogInInfoReceived;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoConnectivitySystemAlert();
			FacebookLoginFailed(CreateP31Error("No Connectivity"));
			return;
		}
		
		string[] readPermissions = new string[] { "email", "user_birthday" };
		
		FacebookCombo.loginWithReadPermissions(readPermissions);
	}
	
	public static void FacebookLogout()
	{
		FacebookCombo.logout();
	}
	
	public static void ReauthorizationWithPublishPermissions(Action onSuccess, Action onFailure, params string[] permissions)
	{
		facebookReauthorizationPublishSuccessCallback += onSuccess;
		facebookReauthorizationPublishFailureCallback += onFailure;
		
		FacebookManager.reauthorizationSucceededEvent += ReauthorizationPublishSuccess;
		FacebookManager.reauthorizationFailedEvent += ReauthorizationPublishFailure;
		
		FacebookCombo.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Everyone);
	}
	#endregion

	#region General Facebook Dialog
	public static void FacebookDialogRequest(string recipient, string title, string message, string data, Action onSuccess, Action onFailed)
	{
		FacebookManager.shareDialogSucceededEvent += DialogSuccess;
		FacebookManager.dialogCompletedWithUrlEvent += DialogSuccessWithUrl;
		FacebookManager.shareDialogFailedEvent += DialogNotSuccessful;
		FacebookManager.dialogFailedEvent += DialogFailed;
		
		dialogSuccessCallback += onSuccess;
		dialogFailedCallback += onFailed;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoConnectivitySystemAlert();
			DialogFailed(CreateP31Error("No Connectivity"));
			return;
		}

		Dictionary<string, string> data1 = new Dictionary<string, string>();

		if (recipient != null && recipient != string.Empty)
			data1.Add("to", recipient);

		if (title != null && title != string.Empty)
			data1.Add("title", title);

		if (message != null && message != string.Empty)
			data1.Add("message", message);

		if (data != null && data != string.Empty)
			data1.Add("data", data);

		FacebookCombo.showDialog("apprequests", data1);
	}

	public enum Filter
	{
		None, All, NonAppUsers, AppUsers
	}

	public static void FacebookDialogRequest(Filter filter, string title, string message, string data, Action onSuccess, Action onFailed)
	{
		FacebookManager.shareDialogSucceededEvent += DialogSuccess;
		FacebookManager.dialogCompletedWithUrlEvent += DialogSuccessWithUrl;
		FacebookManager.shareDialogFailedEvent += DialogNotSuccessful;
		FacebookManager.dialogFailedEvent += DialogFailed;
		
		dialogSuccessCallback += onSuccess;
		dialogFailedCallback += onFailed;
		
		if (NotSupportedPlatform)
		{
			return;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoConnectivitySystemAlert();
			DialogFailed(CreateP31Error("No Connectivity"));
			return;
		}
		
		Dictionary<string, string> data1 = new Dictionary<string, string>();

		switch (filter)
		{
			case Filter.None:
				break;
			case Filter.All:
				data1.Add("filters", "all");
				break;
			case Filter.NonAppUsers:
				data1.Add("filters", "app_non_users");
				break;
			case Filter.AppUsers:
				data1.Add("filters", "app_users");
				break;
		}

		if (title != null && title != string.Empty)
			data1.Add("title", title);
		
		if (message != null && message != string.Empty)
			data1.Add("message", message);
		
		if (data != null && data != string.Empty)
			data1.Add("data", data);
		
		FacebookCombo.showDialog("apprequests", data1);
	}
	#endregion
	
	#region Friend Retrieval
	public static void GetFriends(Action<List<FacebookFriend>> successCallback, Action<string> failedCallback)
	{
		getFacebookFriendsCallback += successCallback;
		getFacebookFriendsFailedCallback += failedCallback;
		
		Facebook.instance.getFriends(GetFriendsComplete);
	}
	
	private static void GetFriendsComplete(string errorString, FacebookFriendsResult friendsResult)
	{
		if (!string.IsNullOrEmpty(errorString))
		{
			if (getFacebookFriendsFailedCallback != null)
			{
				getFacebookFriendsFailedCallback(errorString);
			}
		}
		else
		{
			if (getFacebookFriendsCallback != null)
			{
				getFacebookFriendsCallback(friendsResult != null ? friendsResult.data ?? new List<FacebookFriend>() : new List<FacebookFriend>());
			}
		}
		
		getFacebookFriendsCallback = null;
		getFacebookFriendsFailedCallback = null;
	}
	#endregion
	
	#region Requests
	public class RequestData
	{
		public string requestId;
		public string fromId;
		public string fromUserName;
		public string toId;
		public string toUserName;
		public DateTime createdTime;
		public string data;
		public string message;
		
		public string IconPath
		{
			get
			{
			#if UNITY_IPHONE
				return Application.persistentDataPath + "/Caches" + "/facebook_" + this.fromId + "_icon";
			#else
				return Application.temporaryCachePath + "/facebook_" + this.fromId + "_icon";
			#endif
			}
		}
	}
	
	public static void RetrieveRequests(Action<List<RequestData>> fbRequestRetrieveSuccess, Action fbRequestRetrieveFailed)
	{
		FacebookManager.graphRequestCompletedEvent += RetrieveRequestsSuccess;
		FacebookManager.graphRequestFailedEvent += RetrieveRequestsFailed;
		
		facebookRequestSuccessCallback += fbRequestRetrieveSuccess;
		facebookRequestFailedCallback += fbRequestRetrieveFailed;

		if (NotSupportedPlatform)
		{
			return;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoConnectivitySystemAlert();
			RetrieveRequestsFailed(CreateP31Error("No Connectivity"));
			return;
		}
		
		Dictionary<string, string> data1 = new Dictionary<string, string>();
		
		FacebookAndroid.graphRequest("me/apprequests", "GET", data1);
	}
	
	public static void ClearRequest(RequestData data, Action onSuccessCallback, Action onFailedCallbaack)
	{
		FacebookManager.graphRequestCompletedEvent += GraphSuccess;
		FacebookManager.graphRequestFailedEvent += GraphFailed;
		
		graphSuccessCallback += onSuccessCallback;
		graphFailedCallback += onFailedCallbaack;
		
		if (NotSupportedPlatform)
		{
			return;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoConnectivitySystemAlert();
			GraphFailed(CreateP31Error("No Connectivity"));
			return;
		}
		
		Dictionary<string, string> data1 = new Dictionary<string, string>();

		FacebookAndroid.graphRequest("/" + data.requestId, "DELETE", data1);
	}
	#endregion
	
	#region Posting
	public static void PostMessage(Action postSuccess, Action postFailure, string message)
	{
		if (PostMessageSetup(postSuccess, postFailure))
		{
			return;
		}
		
		if (!HasPermission("publish_actions"))
		{
			facebookPostSuccess = null;
			facebookPostFailure = null;
			
			if (hasAskedForPublishPermissions)
			{
				PostMessageDialog();
			}
			else
			{
				hasAskedForPublishPermissions = true;
				ReauthorizationWithPublishPermissions(
					() => { PostMessage(postSuccess, postFailure, message); },
					() => { PostMessage(postSuccess, postFailure, message); },
					"publish_actions"
				);
			}
			return;
		}
		
		Facebook.instance.postMessage(message, PostCompleted);
	}
	
	public static void PostMessage(Action postSuccess, Action postFailure, string message, string link, string linkName)
	{
		if (PostMessageSetup(postSuccess, postFailure))
		{
			return;
		}
		
		if (!HasPermission("publish_actions"))
		{
			facebookPostSuccess = null;
			facebookPostFailure = null;
			
			if (hasAskedForPublishPermissions)
			{
				PostMessageDialog(link, linkName);
			}
			else
			{
				hasAskedForPublishPermissions = true;
				ReauthorizationWithPublishPermissions(
					() => { PostMessage(postSuccess, postFailure, message, link, linkName); },
					() => { PostMessage(postSuccess, postFailure, message, link, linkName); },
					"publish_actions"
				);
			}
			return;
		}
		
		Facebook.instance.postMessageWithLink(message, link, linkName, PostCompleted);
	}
	
	public static void PostMessage(Action postSuccess, Action postFailure, string message, string link, string linkName, string linkToImage, string caption)
	{
		if (PostMessageSetup(postSuccess, postFailure))
		{
			return;
		}
		
		if (!HasPermission("publish_actions"))
		{
			facebookPostSuccess = null;
			facebookPostFailure = null;
			
			if (hasAskedForPublishPermissions)
			{
				PostMessageDialog(link, linkName, linkToImage, caption);
			}
			else
			{
				hasAskedForPublishPermissions = true;
				ReauthorizationWithPublishPermissions(
					() => { PostMessage(postSuccess, postFailure, message, link, linkName, linkToImage, caption); },
					() => { PostMessage(postSuccess, postFailure, message, link, linkName, linkToImage, caption); },
					"publish_actions"
				);
			}
			return;
		}
		
		Facebook.instance.postMessageWithLinkAndLinkToImage(message, link, linkName, linkToImage, caption, PostCompleted);
	}
	
	public static void PostMessageDialog()
	{
		FacebookCombo.showDialog("feed", new Dictionary<string, string>());
	}
	
	public static void PostMessageDialog(string link, string linkName)
	{
		PostMessageDialog(link, linkName, null, null, null);
	}
	
	public static void PostMessageDialog(string link, string linkName, string linkToImage, string caption)
	{
		PostMessageDialog(link, linkName, linkToImage, caption, null);
	}
	
	public static void PostMessageDialog(string link, string linkName, string linkToImage, string caption, string description)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		
		if (link != null)
			data.Add("link", link);
		
		if (linkName != null)
			data.Add("name", linkName);
		
		if (linkToImage != null)
			data.Add("picture", linkToImage);
		
		if (caption != null)
			data.Add("caption", caption);
		
		if (description != null)
			data.Add("description", description);
		
		FacebookCombo.showDialog("feed", data);
	}
	#endregion

	#region Login and Upgrade Account	
	private static bool NotSupportedPlatform
	{
		#if UNITY_EDITOR
		get { return true; }
		#else
		get { return false; }
		#endif
	}
	
	public static void FacebookLogInAndUpgradeAccount(Action fbLogInAndUpgradeSuccess, Action fbLogInAndUpgradeFail, NGPanel callingPanel)
	{
		facebookLoginAndUpgradeSuccessCallback = null;
		facebookLoginAndUpgradeFailureCallback = null;
		facebookLoginAndUpgradeSuccessCallback += fbLogInAndUpgradeSuccess;
		facebookLoginAndUpgradeFailureCallback += fbLogInAndUpgradeFail;

		FacebookUtil.FacebookLogin(null,
			fbLogInAndUpgradeFail,
			() => {
				if(GameController.Instance.Game != null && GameController.Instance.Game.WorldData != null)
				{
					GameController.Instance.Game.ServerEvents.FacebookSocialInfoAddResponse += AddInfoResponse;
					GameController.Instance.UIManager.ShowWaitSpinner(callingPanel, WaitSpinnerReason.FacebookLogin, 100f,
						() => { GameController.Instance.Game.ServerEvents.FacebookSocialInfoAddResponse -= AddInfoResponse; });

					if(!string.IsNullOrEmpty(FacebookUtil.FacebookUserId))
						Operations.FacebookSocialInfoAdd(FacebookUtil.FacebookUserId);
				}
			});
	}

	private static void AddInfoResponse(ReturnCode returnCode)
	{
		GameController.Instance.Game.ServerEvents.FacebookSocialInfoAddResponse -= AddInfoResponse;
		GameController.Instance.UIManager.HideWaitSpinner();
		
		switch(returnCode)
		{
		case ReturnCode.FacebookAccountLinked:
		case ReturnCode.OK:
			if(facebookLoginAndUpgradeSuccessCallback != null)
				facebookLoginAndUpgradeSuccessCallback();
			break;
		
		case ReturnCode.FacebookAccountLinkedToDifferentPlayer:
			Action localCapturedSuccessCallback = facebookLoginAndUpgradeSuccessCallback;
			GameController.Instance.UIManager.ShowMessageBox(
				PriroRex.String("UI_FACEBOOK_ACCOUNT"),
				PriroRex.String("UI_FACEBOOK_ACCOUNT_SWITCH"),
				PriroRex.String("UI_SWITCH"),
					() => {
						string[] parameters = new string[2]{
						"SwitchToOtherAccount", true.ToString()};
						Analytics.LogEvent(AnalyticsEvents.FacebookSwitchAccount, parameters);
						GameController.Instance.DisconnectAndReconnect();
					},
				PriroRex.String("UI_CANCEL"),
					() => {
						string[] parameters = new string[2]{
							"SwitchToOtherAccount", false.ToString()};
						Analytics.LogEvent(AnalyticsEvents.FacebookSwitchAccount, parameters);
						FacebookLogout();
						if(localCapturedSuccessCallback != null)
							localCapturedSuccessCallback();
					},
				MessageBox.BackButtonEnum.ButtonTwo);
			
			if(MessageBox.StackPaused)
				MessageBox.StackPaused = false;
			break;
			
		default:
			UnityEngine.Debug.LogError("AddInfoResponse for facebook login gave unhandled return code " + returnCode);
			if(facebookLoginAndUpgradeFailureCallback != null)
				facebookLoginAndUpgradeFailureCallback();
			break;
		}

		facebookLoginAndUpgradeSuccessCallback = null;
		facebookLoginAndUpgradeFailureCallback = null;
	}
	#endregion
	
	#region Event Handlers
	private static bool PostMessageSetup(Action postSuccess, Action postFailure)
	{
		facebookPostSuccess += postSuccess;
		facebookPostFailure += postFailure;
		
		if (NotSupportedPlatform)
		{
			return true;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowNoConnectivitySystemAlert();
			PostFailure(CreateP31Error("No Connectivity"));
			return true;
		}
		
		return false;
	}
	
	private static void RequestUserInfo()
	{
		Facebook.instance.getMe(RetrieveUserInfoComplete);
	}
	
	private static void RetrieveUserInfoComplete(string str, FacebookMeResult me)
	{
		if (me == null)
		{
			facebookLoginInfoReceivedCallback = null;
			return;
		}
		facebookMe = me;
		if (facebookLoginInfoReceivedCallback != null)
		{
			facebookLoginInfoReceivedCallback();
		}
		
		facebookLoginInfoReceivedCallback = null;
	}
	
	private static void FacebookLoginSuccess()
	{
		FacebookManager.sessionOpenedEvent -= FacebookLoginSuccess;
		FacebookManager.loginFailedEvent -= FacebookLoginFailed;
		
		if (facebookLoginSuccessCallback != null)
		{
			facebookLoginSuccessCallback();
		}
		
		facebookLoginSuccessCallback = null;
		facebookLoginFailedCallback = null;
		
		RequestUserInfo();
		Analytics.LogEvent(AnalyticsEvents.FacebookLogin, new string[]{
			"Success", "true"});
	}
	
	private static void FacebookLoginFailed(P31Error error)
	{
		FacebookManager.sessionOpenedEvent -= FacebookLoginSuccess;
		FacebookManager.loginFailedEvent -= FacebookLoginFailed;
		
		if (facebookLoginFailedCallback != null)
		{
			facebookLoginFailedCallback();
		}
		
		facebookLoginSuccessCallback = null;
		facebookLoginFailedCallback = null;
		facebookLoginInfoReceivedCallback = null;
		Analytics.LogEvent(AnalyticsEvents.FacebookLogin, new string[]{
			"Success", "false"});
	}
	
	private static void ReauthorizationPublishSuccess()
	{
		FacebookManager.reauthorizationSucceededEvent -= ReauthorizationPublishSuccess;
		FacebookManager.reauthorizationFailedEvent -= ReauthorizationPublishFailure;
		if (facebookReauthorizationPublishSuccessCallback != null)
		{
			facebookReauthorizationPublishSuccessCallback();
		}
		
		facebookReauthorizationPublishSuccessCallback = null;
		facebookReauthorizationPublishFailureCallback = null;
	}
	
	private static void ReauthorizationPublishFailure(P31Error error)
	{
		FacebookManager.reauthorizationSucceededEvent -= ReauthorizationPublishSuccess;
		FacebookManager.reauthorizationFailedEvent -= ReauthorizationPublishFailure;
		
		if (facebookReauthorizationPublishFailureCallback != null)
		{
			facebookReauthorizationPublishFailureCallback();
		}
		
		facebookReauthorizationPublishSuccessCallback = null;
		facebookReauthorizationPublishFailureCallback = null;
	}
	
	private static void RetrieveRequestsSuccess(object obj)
	{
		FacebookManager.graphRequestCompletedEvent -= RetrieveRequestsSuccess;
		FacebookManager.graphRequestFailedEvent -= RetrieveRequestsFailed;
		
		List<RequestData> requestsList = new List<RequestData>();
		
		Dictionary<string, object> responseDictionary = obj as Dictionary<string, object>;
		if (responseDictionary != null)
		{
			List<object> data = responseDictionary["data"] as List<object>;
			if (data != null)
			{
				foreach (Dictionary<string, object> dictionary in data)
				{
					RequestData newRequest = new RequestData();
					
					TryGetDictionaryValue<string>(dictionary, "id", out newRequest.requestId);
					TryGetDictionaryValue<string>(dictionary, "message", out newRequest.message);
					
					string createdTime;
					if (TryGetDictionaryValue<string>(dictionary, "created_time", out createdTime))
					{
						newRequest.createdTime = DateTime.Parse(createdTime);
					}
					
					TryGetDictionaryValue<string>(dictionary, "data", out newRequest.data);
					
					Dictionary<string, object> from;
					if (TryGetDictionaryValue<Dictionary<string, object>>(dictionary, "from", out from))
					{
						TryGetDictionaryValue<string>(from, "id", out newRequest.fromId);
						TryGetDictionaryValue<string>(from, "name", out newRequest.fromUserName);
					}
					
					Dictionary<string, object> to;
					if (TryGetDictionaryValue<Dictionary<string, object>>(dictionary, "to", out to))
					{
						TryGetDictionaryValue<string>(to, "id", out newRequest.toId);
						TryGetDictionaryValue<string>(to, "name", out newRequest.toUserName);
					}
					
					requestsList.Add(newRequest);
				}
			}
		}
		
		if (facebookRequestSuccessCallback != null)
		{
			facebookRequestSuccessCallback(requestsList);
		}
		
		facebookRequestSuccessCallback = null;
		facebookRequestFailedCallback = null;
	}
	
	private static void RetrieveRequestsFailed(P31Error error)
	{
		FacebookManager.graphRequestCompletedEvent -= RetrieveRequestsSuccess;
		FacebookManager.graphRequestFailedEvent -= RetrieveRequestsFailed;
		
		if (facebookRequestFailedCallback != null)
		{
			facebookRequestFailedCallback();
		}
		
		facebookRequestSuccessCallback = null;
		facebookRequestFailedCallback = null;
	}
	
	private static void DialogSuccess(Dictionary<string, object> dictionary)
	{
		FacebookManager.shareDialogSucceededEvent -= DialogSuccess;
		FacebookManager.dialogCompletedWithUrlEvent -= DialogSuccessWithUrl;
		FacebookManager.shareDialogFailedEvent -= DialogNotSuccessful;
		FacebookManager.dialogFailedEvent -= DialogFailed;

		if (dialogSuccessCallback != null)
			dialogSuccessCallback();
		
		dialogSuccessCallback = null;
		dialogFailedCallback = null;
	}

	private static void DialogSuccessWithUrl(string url)
	{
		FacebookManager.shareDialogSucceededEvent -= DialogSuccess;
		FacebookManager.dialogCompletedWithUrlEvent -= DialogSuccessWithUrl;
		FacebookManager.shareDialogFailedEvent -= DialogNotSuccessful;
		FacebookManager.dialogFailedEvent -= DialogFailed;

		if (dialogSuccessCallback != null)
			dialogSuccessCallback();
		
		dialogSuccessCallback = null;
		dialogFailedCallback = null;
	}

	private static void DialogNotSuccessful(P31Error error)
	{
		FacebookManager.shareDialogSucceededEvent -= DialogSuccess;
		FacebookManager.dialogCompletedWithUrlEvent -= DialogSuccessWithUrl;
		FacebookManager.shareDialogFailedEvent -= DialogNotSuccessful;
		FacebookManager.dialogFailedEvent -= DialogFailed;

		if (dialogFailedCallback != null)
			dialogFailedCallback();
		
		dialogSuccessCallback = null;
		dialogFailedCallback = null;
	}
	
	private static void DialogFailed(P31Error error)
	{
		FacebookManager.shareDialogSucceededEvent -= DialogSuccess;
		FacebookManager.dialogCompletedWithUrlEvent -= DialogSuccessWithUrl;
		FacebookManager.shareDialogFailedEvent -= DialogNotSuccessful;
		FacebookManager.dialogFailedEvent -= DialogFailed;

		if (dialogFailedCallback != null)
			dialogFailedCallback();
		
		dialogSuccessCallback = null;
		dialogFailedCallback = null;
	}
	
	private static void GraphSuccess(object obj)
	{
		FacebookManager.graphRequestCompletedEvent -= GraphSuccess;
		FacebookManager.graphRequestFailedEvent -= GraphFailed;

		if (graphSuccessCallback != null)
			graphSuccessCallback();
		
		graphSuccessCallback = null;
		graphFailedCallback = null;
	}
	
	private static void GraphFailed(P31Error error)
	{
		FacebookManager.graphRequestCompletedEvent -= GraphSuccess;
		FacebookManager.graphRequestFailedEvent -= GraphFailed;
		
		if (graphFailedCallback != null)
			graphFailedCallback();
		
		graphSuccessCallback = null;
		graphFailedCallback = null;
	}
	
	private static void PostCompleted(string error, object obj)
	{
		if (string.IsNullOrEmpty(error))
		{
			PostSuccess();
		}
		else
		{
			PostFailure(CreateP31Error(error));
		}
	}
	
	private static void PostSuccess()
	{
		if (facebookPostSuccess != null)
		{
			facebookPostSuccess();
		}
		
		facebookPostSuccess = null;
		facebookPostFailure = null;
	}
	
	private static void PostFailure(P31Error error)
	{
		if (facebookPostFailure != null)
		{
			facebookPostFailure();
		}
		
		facebookPostSuccess = null;
		facebookPostFailure = null;
	}
	#endregion
	
	#region Data Converter
	private static bool TryGetDictionaryValue<T>(Dictionary<string, object> dictionary, string key, out T oValue) where T: class
	{
		oValue = null;
		object holder;
		if (dictionary.TryGetValue(key, out holder))
		{
			oValue = holder as T;
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
	
	#region Debug Print
	private static void PrintArrayList(ArrayList list)
	{
		foreach (var item in list)
		{
			UnityEngine.Debug.Log(item);
		}
	}
	#endregion
	
	#region PS_UIUtil Wrapper
		private static void ShowSystemAlert (string titleText, string bodyText, params string[] buttons)
		{
		}
		
		//show a no connectivity system alert
		private static void ShowNoConnectivitySystemAlert ()
		{
			ShowSystemAlert(PriroRex.String("ERROR_NO_CONNECTIVITY_TITLE"), PriroRex.String("ERROR_NO_CONNECTIVITY_BODY"), PriroRex.String("OK"));
		}
	#endregion
}
