/*
 * On each enable, puts the achievements panel into loading-screen state and keeps it active only
 * when achievements exist and quest display during loading is on.
 */
using UnityEngine;

public class LoadingScreenAchievementsPanel : AchievementsPanel
{
    void OnEnable()
    {
        panelState = AchievementPanelState.OnLoadingScreen;
        AchievementController controller = GameController.Instance.AchievementController;
        bool shouldShow = controller.ClientAchievements != null
							&& GameController.Instance.ShowQuestScreenDuringLoading;
        if (shouldShow)
        {
            UpdateFromAchievementController(controller);
        }
        NGUITools.SetActive(gameObject, shouldShow);
    }
}
