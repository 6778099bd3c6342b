/*
 * Keeps the inherited notification Count equal to the number of completed achievements. It
 * recounts once from the cached list when the panel is enabled, and again each time the server
 * sends achievement data while the panel stays enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class AchievementNotificationPanel : NotificationPanel {

    void OnEnable()
    {
        // Reset first, so a panel enabled before the cache is filled shows zero rather than an old
        // count.
        Count = 0;
        GameController.Instance.Game.ServerEvents.ReceivedUserAchievementData += this.OnAchievementDataReceived;
        RefreshNotification();
    }

    void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.ReceivedUserAchievementData -= this.OnAchievementDataReceived;
    }

    private void OnAchievementDataReceived(AchievementDataReceivedEventArgs eventArgs)
    {
        UpdateCount(eventArgs.achievements);
    }

    private void UpdateCount(List<ClientAchievementData> clientAchievements)
    {
        Count = clientAchievements.Where(x => x.complete).Count();
    }

    public override void RefreshNotification()
    {
        List<ClientAchievementData> clientAchievements = GameController.Instance.AchievementController.ClientAchievements;
        if (clientAchievements == null) // Cache hasn't been refreshed
            return;
        UpdateCount(clientAchievements);
    }

}
