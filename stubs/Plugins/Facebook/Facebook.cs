// Stand-in for the Prime31 Facebook plugin (social sign-in is not rebuilt): there is never a valid
// session, so login, reauthorization, dialogs, graph requests and posts all end on their failure path.
using System;
using System.Collections.Generic;

/// <summary>A friend entry as the plugin hands it over.</summary>
public class FacebookFriend
{
    public string id;
    public string name;
}

namespace Prime31
{
    /// <summary>An error from the plugin.</summary>
    public class P31Error
    {
    }

    /// <summary>The result of a "me" request.</summary>
    public class FacebookMeResult
    {
        public string id;
        public string username;
    }

    /// <summary>The result of a friends request.</summary>
    public class FacebookFriendsResult
    {
        public List<FacebookFriend> data;
    }

    /// <summary>The plugin's events; only the failure events are ever raised.</summary>
    public static class FacebookManager
    {
#pragma warning disable 0067
        public static event Action sessionOpenedEvent;
        public static event Action reauthorizationSucceededEvent;
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;
        public static event Action<object> graphRequestCompletedEvent;
        public static event Action<P31Error> shareDialogFailedEvent;
#pragma warning restore 0067
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<P31Error> reauthorizationFailedEvent;
        public static event Action<P31Error> dialogFailedEvent;
        public static event Action<P31Error> graphRequestFailedEvent;

        internal static void RaiseLoginFailed()
        {
            if (loginFailedEvent != null)
            {
                loginFailedEvent(new P31Error());
            }
        }

        internal static void RaiseReauthorizationFailed()
        {
            if (reauthorizationFailedEvent != null)
            {
                reauthorizationFailedEvent(new P31Error());
            }
        }

        internal static void RaiseDialogFailed()
        {
            if (dialogFailedEvent != null)
            {
                dialogFailedEvent(new P31Error());
            }
        }

        internal static void RaiseGraphRequestFailed()
        {
            if (graphRequestFailedEvent != null)
            {
                graphRequestFailedEvent(new P31Error());
            }
        }
    }

    /// <summary>Cross-platform session calls: the session is never valid.</summary>
    public static class FacebookCombo
    {
        public static void init()
        {
        }

        public static bool isSessionValid()
        {
            return false;
        }

        public static string getAccessToken()
        {
            return string.Empty;
        }

        public static List<object> getSessionPermissions()
        {
            return new List<object>();
        }

        /// <summary>Login fails: raises loginFailedEvent.</summary>
        public static void loginWithReadPermissions(string[] permissions)
        {
            FacebookManager.RaiseLoginFailed();
        }

        public static void logout()
        {
        }

        /// <summary>Fails: raises reauthorizationFailedEvent. The audience is the game's FacebookSessionDefaultAudience.</summary>
        public static void reauthorizeWithPublishPermissions(string[] permissions, Enum defaultAudience)
        {
            FacebookManager.RaiseReauthorizationFailed();
        }

        /// <summary>Fails: raises dialogFailedEvent.</summary>
        public static void showDialog(string dialogType, Dictionary<string, string> options)
        {
            FacebookManager.RaiseDialogFailed();
        }
    }

    /// <summary>Android-only calls: dialogs and graph requests fail.</summary>
    public static class FacebookAndroid
    {
        /// <summary>Fails: raises dialogFailedEvent.</summary>
        public static void showDialog(string dialogType, Dictionary<string, string> parameters)
        {
            FacebookManager.RaiseDialogFailed();
        }

        /// <summary>Fails: raises graphRequestFailedEvent.</summary>
        public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
        {
            FacebookManager.RaiseGraphRequestFailed();
        }
    }
}

namespace Facebook
{
    /// <summary>
    /// The plugin's Facebook.instance. FacebookUpgradePanel imports a namespace Facebook, and a global
    /// namespace is found before the class Prime31.Facebook that FacebookUtil means, so
    /// "Facebook.instance" names this type; its calls are static. Every call answers "not logged in".
    /// </summary>
#pragma warning disable CS8981
    public static class instance
#pragma warning restore CS8981
    {
        private const string NoSession = "The Facebook session is not valid.";

        public static void getMe(Action<string, Prime31.FacebookMeResult> completionHandler)
        {
            completionHandler(NoSession, new Prime31.FacebookMeResult());
        }

        public static void getFriends(Action<string, Prime31.FacebookFriendsResult> completionHandler)
        {
            completionHandler(NoSession, null);
        }

        public static void postMessage(string message, Action<string, object> completionHandler)
        {
            completionHandler(NoSession, null);
        }

        public static void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
        {
            completionHandler(NoSession, null);
        }

        public static void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
        {
            completionHandler(NoSession, null);
        }
    }
}
