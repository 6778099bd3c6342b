// Stand-in for ELAN, the Android local-notification plugin (notifications are not rebuilt): calls are
// accepted and nothing is scheduled.
public static class ELANManager
{
    public static void SendNotification(string title, string message, long delaySeconds)
    {
    }

    public static void CancelAllNotifications()
    {
    }
}
