using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// This class will expose static methods to interface with iOS' Today Extension
/// </summary>
public static class TodayWidgetBinding
{
	#if UNITY_IOS && !UNITY_EDITOR
	[DllImport("__Internal")]
	private static extern void _todayWidgetSetString( string key, string value );
	
	[DllImport("__Internal")]
	private static extern void _todayWidgetSetInt( string key, int value );
	
	[DllImport("__Internal")]
	private static extern void _todayWidgetSave();
	#else
	private static void _todayWidgetSetString( string key, string value ) {}
	
	private static void _todayWidgetSetInt( string key, int value ) {}
	
	private static void _todayWidgetSave() {}
	#endif
	


	#region public methods

	/// <summary>
	/// Sets the string in the Today extension.
	/// </summary>
	public static void SetString( string key, string value )
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			_todayWidgetSetString( key, value );
	}


	/// <summary>
	/// Sets the int in the Today extension.
	/// </summary>
	public static void SetInt( string key, int value )
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			_todayWidgetSetInt( key, value );
	}


	/// <summary>
	/// Commits changes. Call after all data has been set.
	/// </summary>
	public static void Save()
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			_todayWidgetSave();
	}

	#endregion

	/// <summary>
	/// gets the origin of time in the Utc timezone
	/// </summary>
	/// <value>The origin time utc.</value>
	public static DateTime OriginTimeUtc
	{
		get
		{
			return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		}
	}

}
