using UnityEngine;
using System.Runtime.InteropServices;

public class iOS8UserNotification
{

	#if UNITY_IOS && !UNITY_EDITOR
	[DllImport("__Internal")]
	private static extern void _registerUserNotificationSettings();
	#else
	private static void _registerUserNotificationSettings() {}
	#endif


	public static void RegisterUserNotificationSettings()
	{
		if( UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer )
			_registerUserNotificationSettings();
	}

}
