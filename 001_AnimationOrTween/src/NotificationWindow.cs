/// <summary>
/// Registered in NGUIManager's panel table; has no members, all behaviour comes from NGPanel.
/// </summary>
public class NotificationWindow : NGPanel
{
}
