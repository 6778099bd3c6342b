/*
 * Help panel with three buttons. Each closes this panel and then opens the prizes, leaderboard or
 * achievements menu, setting the mode where the target needs one.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

public class EventInfoHelpPanel : NGPanel
{
    public void OnPrizesClicked()
    {
        DoOnClose();
        var panel = GameController.Instance.UIManager.PushMenu<EventPrizesPanel>(true);
        panel.Init(RewardsPanelMode.Event);
    }

    public void OnLeaderboardsClicked()
    {
        DoOnClose();
        GameController.Instance.UIManager.PushMenu<LeaderboardPanel>(true);
    }

    public void OnQuestssClicked()
    {
        DoOnClose();
        var panel = GameController.Instance.UIManager.PushMenu<AchievementsPanel>(false);
        panel.Init(AchievementPanelState.InTown);
    }
}
