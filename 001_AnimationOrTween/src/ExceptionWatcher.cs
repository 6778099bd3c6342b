/*
 * Forwards warnings and errors from Unity's log to analytics, behind an on/off switch saved in
 * PlayerPrefs. Awake adds a debug-console button that flips the switch. HandleLog checks the
 * switch, trims the stack trace and picks an analytics event by log type.
 */
using System;
using UnityEngine;

public class ExceptionWatcher : MonoBehaviour
{
	public static ExceptionWatcher Instance { get; private set; }

	const string LoggingEnabledPlayerPrefsKey = "ExceptionWatcherEnabled";
	bool loggingEnabled = true;

	void Awake()
	{
		Instance = this;
		// A missing key defaults to 1, so forwarding stays on until the console button stores 0.
		loggingEnabled = PlayerPrefs.GetInt(LoggingEnabledPlayerPrefsKey, 1) == 1;
		DebugConsole.Instance.CustomFunctionality += OnCheatGUI;
	}

	void OnCheatGUI()
	{
		if (loggingEnabled)
		{
			if (GUILayout.Button("DISABLE LOGGING TO HUD"))
			{
				loggingEnabled = false;
				PlayerPrefs.SetInt(LoggingEnabledPlayerPrefsKey, 0);
			}
		}
		else
		{
			if (GUILayout.Button("Enable logging of warnings to HUD"))
			{
				loggingEnabled = true;
				PlayerPrefs.SetInt(LoggingEnabledPlayerPrefsKey, 1);
			}
		}
	}

	public void HandleLog(string logString, string stackTrace, LogType type)
	{
		if (!loggingEnabled)
			return;

		if (type == LogType.Log)
			return;

        // Use the top 3 lines from the stack trace instead of the whole trace
        // since it's too big
        int lineIndex = stackTrace.IndexOf("\n");
        int lineIndex2 = stackTrace.IndexOf("\n", lineIndex + 1);
        int lineIndex3 = stackTrace.IndexOf("\n", lineIndex2 + 1);

        // Taking the max handles short traces. With newlines only at 10 and 25, the third search
        // restarts at 26 and returns -1, so the cut is at 25 and two lines remain. With no
        // newline, all three are -1 and nothing is cut.
        int topThreshold = Mathf.Max(lineIndex, lineIndex2, lineIndex3);
        if (topThreshold >= 0)
        {
            stackTrace = stackTrace.Substring(0, topThreshold);
        }

        switch (type)
        {
            case LogType.Exception:
            case LogType.Assert:
                Analytics.LogEvent(AnalyticsEvents.ExceptionOccured, 
                    "Exception", logString, 
                    "StackTrace", stackTrace);
                break;
            case LogType.Error:
                Analytics.LogEvent(AnalyticsEvents.ErrorOccured, 
                    "Message", logString, 
                    "StackTrace", stackTrace);
                break;
            // Warnings get past the filters above but send no event.
            case LogType.Warning:
            default:
                break;
        }
	}
}
