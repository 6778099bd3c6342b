using UnityEngine;
using System;

// Add to a menu button to show and share Everyplay videos
public class VideoButton : MonoBehaviour {

    private void Start() {
        // Disable this if Everyplay is not supported
        if (!Everyplay.IsSupported()) {
            this.gameObject.SetActive(false);
            return;
        }
    }

    public void ShowEveryplay() {
        // Deferred through Invoke so the Everyplay view opens on a later frame, after the button
        // handler has returned.
        Invoke("DelayShowEveryplay", 0f);

        // log analytic
        Analytics.LogEvent(AnalyticsEvents.EveryPlay);
    }

    void DelayShowEveryplay() {
        // A destroyed MonoBehaviour compares equal to null in Unity, so this stops the delayed
        // call once the button is gone.
        if (this == null) {
            return;// if everything else has been destroyed just abort
        }
        Everyplay.Show();
    }

    public void ShareVideo() {
        // Recording counts as enabled when the preference was never saved, since the default is 1.
        bool now_recording = PlayerPrefs.GetInt("everyplayRecordVideo", 1) == 1;
        if (now_recording) {
            Everyplay.ShowSharingModal();
        } else {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_EVERYPLAY_DISABLED_TITLE"), PriroRex.String("UI_EVERYPLAY_DISABLED_MESSAGE"), PriroRex.String("UI_OK"), null);
        }
    }
}
