// Stand-in for the Unity engine (UnityEngine): Debug logging to the console; every message also goes to
// Application.logMessageReceived and the callback set with Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Emit(Text(message), LogType.Log);
        }

        public static void Log(object message, Object context)
        {
            // The context argument is dropped here. In Unity it only links the console entry to
            // that object, so the logged text is the same.
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Application.Emit(Text(message), LogType.Warning);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Application.Emit(Text(message), LogType.Error);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Application.Emit(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
