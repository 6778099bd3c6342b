using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Args for giving flurry analytics properties to the analytics service.</summary>
/// <remarks>behind the scenes this is one giant dictionary, which is then handed off to the plugin.</remarks>
public sealed class AnalyticsEventPropertiesArgs
{
	/// <summary>the data as it is passed to flurry</summary>
	public Dictionary<string, string> flurryProperties = new Dictionary<string, string>();
}

public sealed class GachaAnalyticsData
{
	public GachaAnalyticsData()
	{
	}

	public string locationValue;

	public string[] parameters;
}

/// <summary>helper class for wrapping analytics providers</summary>
/// <remarks>best to spec the services we use in comments at the package level like so:
/// SERVICE: flurry
/// </remarks>
public static class Analytics
{
	/// <summary>
	/// The limit counts array entries, not pairs: 20 strings are 10 key/value pairs, and a 22-entry
	/// array is rejected.
	/// </summary>
	private const int maxFlurryProps = 20; // this is a prederminded max value
	public static string GameLoadTimeStampKey = "GameLoadTimeStamp";
	private static string timeStampPrefix = "AT_";
	/// <summary>
	/// Sent as "Version" with format D2, so 10 goes out as "10".
	/// </summary>
	private const int TutorialVersion = 10;

	#region Boot/Login/Session
	/// <summary>starts the flurry session with the default key</summary>
	public static void StartSession()
	{
		StartSession("YOUR_FLURRY_API_KEY");
	}

    /// <summary>Starts the flurry session</summary>
    /// <param name="flurryKey">Sets the specific key</param>
	public static void StartSession(string flurryKey)
    {
        FlurryAndroid.onStartSession(flurryKey, false, false);
    }


    /// <summary>Sets the flurry unique identifier.  Should be the account id on login</summary>
	/// <param name="flurryId">The flurry id.</param>
	public static void SetFlurryId(string flurryId)
	{
		FlurryAndroid.setUserID(flurryId);
	}

	/// <summary>tells services we are logging off</summary>
	public static void StopSession()
	{
        FlurryAndroid.onEndSession();
	}
	#endregion

	#region Core Analytics Calls
	/// <summary>used by all other methods to call the services -- do not call directly</summary>
	/// <param name="ev">the event being sent</param>
	/// <param name="args">the args being sent</param>
	/// <param name="isTimed">is this part of a timed event? generally this is only true in one place, and should probably be refactored out</param>
	private static void CallLogEvent(AnalyticsEvents ev, AnalyticsEventPropertiesArgs args, bool isTimed)
	{
        // The enum member name becomes the event name, so renaming a member in AnalyticsEvents
        // starts a new event series.
        FlurryAndroid.logEvent(ev.ToString(), args.flurryProperties, isTimed);
	}

	/// <summary>takes string[] and turns it into a dictionary for analytics services</summary>
	/// <param name="properties">list of key, value strings</param>
	/// <param name="outDictionary">key value string pairs</param>
	/// <returns></returns>
	private static bool StringArrayToDictionary(string[] properties, out Dictionary<string, string> outDictionary)
	{
		// The dictionary is assigned even on failure, so an odd-length array returns false along
		// with an empty dictionary.
		outDictionary = new Dictionary<string, string>();
		// An odd count is rejected outright. No partial dictionary is built from the leading
		// pairs.
		if (properties.Length % 2 == 0)
		{
			for (int i = 0; i < properties.Length; i = i + 2)
			{
				var key = properties[i];
				var value = properties[i + 1];
				if (string.IsNullOrEmpty(key))
				{
					// Only this pair is dropped. The remaining pairs are still added.
					Debug.LogError("Analytics:StringArrayToDictionary was given a null/empty key. Dropping it");
					continue;
				}

				if (value == null)
				{
					value = "<null>";
				}
				// Dictionary.Add throws ArgumentException on a repeated key, so each key may
				// appear only once per call.
				outDictionary.Add(key, value);
			}
			return true;
		}

		return false;
	}

	/// <summary>takes string[] like {name, value, name2, value2} and converts it to a dictionary.
	/// Has built in error care for the flurry 2 param limitation.  So if you can't pass the dictionary you can pass params that aren't broken out into 2's</summary>
	/// <param name="properties">the properties</param>
	/// <param name="args">the args.</param>
	/// <returns>true if it parsed correctly</returns>
	private static bool ParamsToDictionary(string[] properties, out AnalyticsEventPropertiesArgs args)
	{
		// args stays null on null or oversized input. Callers must check the return value before
		// using it.
		args = null;

		if (properties == null)
		{
			Debug.LogError("Analytics:ParamsToDictionary was given a null property list. Dropping it");
			return false;
		}

		// Both keys and values count here, so this check runs before the even-length check.
		if (properties.Length > maxFlurryProps)
		{
			Debug.LogError("Analytics:ParamsToDictionary was given more than " + maxFlurryProps + " properties");
			return false;
		}

		args = new AnalyticsEventPropertiesArgs();

		args.flurryProperties = new Dictionary<string, string>();
		// An odd length returns false, but args is non-null with an empty dictionary.
		if (properties.Length % 2 == 0)
		{
			for (int i = 0, iEnd = properties.Length; i < iEnd; i = i + 2)
			{
				var key = properties[i];
				var value = properties[i + 1];

				// don't pass in null keys
				if (string.IsNullOrEmpty(key))
				{
					Debug.LogError("Analytics:ParamsToDictionary was given a null/empty key. Dropping it");
					continue;
				}

				// Null values are replaced by "<null>", so every kept key has a non-null value.
				if (value == null)
					value = "<null>";

				args.flurryProperties.Add(key, value);
			}
			return true;
		}

		return false;
	}
	#endregion

	#region LogEvent overloads
	/// <summary>logs a sample event</summary>
	/// <param name="ev">Event to send</param>
	/// <param name="args">arguments to send (string, string) for each key value pair</param>
	public static void LogEventWithProperties(AnalyticsEvents ev, AnalyticsEventPropertiesArgs args)
	{
		CallLogEvent(ev, args, false);
	}

	/// <summary>logs a sample event</summary>
	/// <param name="ev">Event to send</param>
	public static void LogEvent(AnalyticsEvents ev)
	{
		LogEventWithProperties(ev, new AnalyticsEventPropertiesArgs());
	}

	/// <summary>logs a sample event</summary>
	/// <param name="ev">Event to send</param>
	/// <param name="properties">the properties like param1, value1, param2, value2 etc</param>
	public static void LogEvent(AnalyticsEvents ev, params string[] properties)
	{
		AnalyticsEventPropertiesArgs args;
		// Nothing is sent on failure, only an error is logged. This includes a null array, which
		// the message text does not mention.
		if (ParamsToDictionary(properties, out args))
		{
			LogEventWithProperties(ev, args);
		}
		else
		{
			Debug.LogError("Invalid properties (too many or an odd number) send to Analytics.LogEvent for event " + ev);
		}
	}
	#endregion

	#region Timed logs
	/// <summary>starts a timed event</summary>
	/// <param name="ev">the event </param>
	/// <param name="args">arguments to send (string, string) for each key value pair  </param>
	public static void LogTimedEventWithProperties(AnalyticsEvents ev, AnalyticsEventPropertiesArgs args)
	{
        // The plugin marks this event as timed. It ends only when EndTimedEvent is called with the
        // same enum member, because only the name is matched.
        CallLogEvent(ev, args, true);
	}

	/// <summary>logs a timed event without additonal properties</summary>
	/// <param name="ev">the event</param>
	public static void LogTimedEvent(AnalyticsEvents ev)
	{
		LogTimedEventWithProperties(ev, new AnalyticsEventPropertiesArgs());
	}

	/// <summary>Logs the timed event</summary>
	/// <param name="ev">the event</param>
	/// <param name="properties">the properties like param1, value1, param2, value2 etc</param>
	public static void LogTimedEvent(AnalyticsEvents ev, params string[] properties)
	{
		AnalyticsEventPropertiesArgs args;
		if (ParamsToDictionary(properties, out args))
		{
			LogTimedEventWithProperties(ev, args);
		}
		else
		{
            Debug.LogError("Odd number of properties send to Analytics.LogTimedEvent");
		}
	}

	/// <summary>notified of the completion of a timed event.</summary>
	/// <remarks>obviously has to be paired with a LogTimedEvent </remarks>
	/// <param name="ev">the event</param>
	/// <param name="args">arguments to send (string, string) for each key value pair  </param>
	public static void EndTimedEventWithProperties(AnalyticsEvents ev, AnalyticsEventPropertiesArgs args)
	{
        // Only the event name reaches the plugin, and it must equal the name used when the timed
        // event was started.
        FlurryAndroid.endTimedEvent(ev.ToString());
	}

	/// <summary>Notifies of the completion of a timed eent without properties</summary>
	/// <param name="ev">the event</param>
	public static void EndTimedEvent(AnalyticsEvents ev)
	{
		EndTimedEventWithProperties(ev, new AnalyticsEventPropertiesArgs());
	}

	/// <summary>Notifies of the completion of a timed eent with properties</summary>
	/// <param name="ev">the event</param>
	/// <param name="properties">the properties like param1, value1, param2, value2 etc</param>
	public static void EndTimedEvent(AnalyticsEvents ev, params string[] properties)
	{
		AnalyticsEventPropertiesArgs args;
		// Here the properties only decide whether the event gets ended.
		if (ParamsToDictionary(properties, out args))
		{
			EndTimedEventWithProperties(ev, args);
		}
		else
		{
            Debug.LogError("Odd number of properties send to Analytics.EndTimedEvent");
		}
	}
	#endregion

	#region Time Profile APIs

	/// <summary>sets a dateTime for the given key</summary>
	/// <param name="key">the key</param>
	public static void SetTimeStamp(string key)
	{
		// set the time stamp
		PlayerPrefs.SetString(timeStampPrefix + key, DateTime.UtcNow.ToString());
	}

	/// <summary>gets the time elapsed using the key/dateTime pair from SetTimeStamp</summary>
	/// <param name="key">the key.</param>
	/// <returns></returns>
	public static float GetTimeSince(string key)
	{
		// match the time stamp
		var timeAsString = PlayerPrefs.GetString(timeStampPrefix + key, DateTime.UtcNow.ToString());
		// A missing key defaults to the current time, so an unset stamp reads as about 0 seconds.
		DateTime outTime;
		// The stamp was written with the current culture's DateTime format and is parsed the same
		// way. An unparseable value yields 0.
		if (DateTime.TryParse(timeAsString, out outTime))
		{
			// Both sides are UTC, since the stored value came from UtcNow. The result is negative
			// if the device clock moved back.
			var delta = DateTime.UtcNow - outTime;
			return (float)delta.TotalSeconds;
		}
		else
		{
			// something wrong
			return 0;
		}
	}

	/// <summary>Clears the time stamp</summary>
	/// <param name="key">the key.</param>
	public static void ClearTimeStamp(string key)
	{
		// After clearing, GetTimeSince for this key returns about 0 until the next SetTimeStamp.
		PlayerPrefs.DeleteKey(timeStampPrefix + key);
	}

	#endregion

	/// <summary>Logs the tutorial step.</summary>
	/// <param name="step">The step.</param>
	public static void LogTutorial(TutorialAnalyticSteps step)
	{
		// Step is formatted D2, so step 3 sends "03" and Description sends the member name. Six
		// strings make 3 pairs, well under the 20-entry limit.
		Analytics.LogEvent(AnalyticsEvents.TUT_STEP,
						"StepId", ((int)step).ToString("D2"),
						"Description", step.ToString(),
						"Version", TutorialVersion.ToString("D2"));
	}
}
