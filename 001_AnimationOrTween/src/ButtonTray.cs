/*
 * Slides a tray between a shown and a hidden local position and turns an optional arrow to match,
 * either at once or with NGUI tweens that share one duration and one curve. Awake takes the tray's
 * starting position as the shown pose and derives the hidden pose from the offset, so the tray
 * must sit in its shown position in the scene. If startHidden is set, Start then snaps it hidden.
 * Each show or hide updates trayShowing, raises OnShowTray and toggles the notification object.
 */
using System;
using UnityEngine;

public class ButtonTray : MonoBehaviour
{
    public event Action<bool> OnShowTray;

    public bool trayShowing { get; private set;}

    [SerializeField] GameObject trayContainer;
    [SerializeField] Vector3 trayHideOffset;
    [SerializeField] float trayDuration;
    [SerializeField] AnimationCurve trayAnimCurve;

    [SerializeField] GameObject arrowObject;
    [SerializeField] Vector3 arrowRotationShow;
    [SerializeField] Vector3 arrowRotationHide;

    [SerializeField] bool startHidden;
    [SerializeField] bool isInstant;

    [SerializeField] private GameObject trayNotification;

    private Vector3 trayShowPos,
                    trayHidePos;

    void Awake ()
    {
        trayShowPos = trayContainer.transform.localPosition;
        // Example: a tray at (0,0,0) with an offset of (0,-200,0) hides at (0,-200,0).
        trayHidePos = trayShowPos + trayHideOffset;
        trayShowing = !startHidden;
    }

    void Start()
    {
        // Awake has already set trayShowing to false, so this call only snaps the tray and arrow
        // to the hidden pose without animating.
        if (startHidden){
            ShowTray(false, true);
        }
    }

    public void OnTrayButtonClicked ()
    {
        // Clicks are ignored while the component is disabled; each accepted click flips the
        // current state.
        if (enabled){
            ShowTray(!trayShowing, isInstant);
        }
    }

    public void ShowTray(bool show, bool instant = false)
    {
        trayShowing = show;

        var newPos = show ? trayShowPos : trayHidePos;
        var newRotation = Quaternion.Euler(show ? arrowRotationShow : arrowRotationHide);

        if (instant){
            trayContainer.transform.localPosition = newPos;

            if (arrowObject != null){
                arrowObject.transform.rotation = newRotation;
            }
        }else{
            var tweenPos = TweenPosition.Begin(trayContainer.gameObject, trayDuration, newPos);
            tweenPos.animationCurve = trayAnimCurve;

            if (arrowObject != null){
                var tweenRotation = TweenRotation.Begin(arrowObject, trayDuration, newRotation);
                tweenRotation.animationCurve = trayAnimCurve;
            }
        }

        if (OnShowTray != null){
            OnShowTray(show);
        }
        // The notification object is active only while the tray is hidden.
        NGUITools.SetActive(trayNotification, !show);
    }
}
