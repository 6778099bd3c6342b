/*
 * Runs tutorials one at a time in the order of a serialized list, skipping any already completed.
 * TryRunTutorial starts the first tutorial that still needs to run, pauses the message box stack
 * and disables the Android back button. The tutorial's completion callback records it as done,
 * locally and on the server. It then looks for the next tutorial or, if the tutorial doesn't
 * continue, restores both settings and calls the caller's callback. Start must fill the completed
 * set before TryRunTutorial is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.MmoDemo.Client;

public class TutorialManager : MonoBehaviour
{
    static TutorialManager instance = null;
    public static TutorialManager Instance { get { return instance; } }

    public Tutorial Current { get; private set; }

    [SerializeField]
    private PopupDialogueBox popupDialogueBoxPrefab;
    public GameObject PopupDialogueBoxPrefab { get { return popupDialogueBoxPrefab.gameObject; } }

    [SerializeField]
    private GameObject tutorialArrowPrefab;
    public GameObject TutorialArrowPrefab { get { return tutorialArrowPrefab; } }

    HashSet<string> completedTutorials;

    // Cache all loaded tutorials here so they're easy to load
    [SerializeField]
    List<Tutorial> OrderedTutorialList;

    /// <summary>
    /// Only the first instance becomes the singleton; a later one logs a warning and removes its
    /// own component.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("Multiple tutorial manager instances found!", instance);
            enabled = false;
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    void Start()
    {
        completedTutorials = new HashSet<string>(GameController.Instance.UserInformation.CompletedTutorials);
    }

    void TryRunNextTutorial(Action tutorialCompletedCallback)
    {
        // Completion is keyed by the tutorial's type name, so list entries of the same type share
        // one completed state.
        string tutorialTypeName = Current.GetType().Name;
        completedTutorials.Add(tutorialTypeName);
        Operations.CompleteTutorial(tutorialTypeName);

        // A continuing tutorial chains into TryRunTutorial with the same callback, so the caller's
        // callback runs only once the chain has nothing left to run.
        if (Current.continuesToNext)
        {
            TryRunTutorial(tutorialCompletedCallback);
        }
        else
        {
            Current = null;
            GameController.Instance.UIManager.DisableAndroidBackButton = false;
            // The message boxes held back while the tutorials ran come now.
            MessageBox.StackPaused = false;
            if (tutorialCompletedCallback != null)
            {
                tutorialCompletedCallback();
            }
        }
    }

    bool NeedsToRun(Tutorial tutorial)
    {
        string tutorialTypeName = tutorial.GetType().Name;
        string completeCheckPrefKey = tutorial.TutorialCompletePrefKey;
        // A value of 1 under the tutorial's PlayerPrefs key marks completion saved on the device.
        // It is reported to the server and recorded in the set, and the key is deleted, so this
        // sync happens once.
        bool completedFromLocal = PlayerPrefs.GetInt(completeCheckPrefKey, 0) == 1;
        if (completedFromLocal)
        {
            completedTutorials.Add(tutorialTypeName);
            Operations.CompleteTutorial(tutorialTypeName);
            PlayerPrefs.DeleteKey(completeCheckPrefKey);
            return false;
        }

        return !completedTutorials.Contains(tutorialTypeName);
    }

    public void TryRunTutorial(Action tutorialCompletedCallback)
    {
        foreach (Tutorial tutorial in OrderedTutorialList)
        {
            if (tutorial == null) continue;

            if (NeedsToRun(tutorial))
            {
                MessageBox.StackPaused = true;
                Current = tutorial;
                tutorial.TutorialComplete = () => TryRunNextTutorial(tutorialCompletedCallback);
                tutorial.Init();
                tutorial.Run();
                // disable the android back button since tutorials can't be popped
                GameController.Instance.UIManager.DisableAndroidBackButton = true;
                return;
            }
        }

        // Current still being set here means a continuing tutorial ended with nothing left to run,
        // so the paused state is undone.
        if (Current != null)
        {
            Current = null;
            GameController.Instance.UIManager.DisableAndroidBackButton = false;
            MessageBox.StackPaused = false;
        }
        if (tutorialCompletedCallback != null)
        {
            tutorialCompletedCallback();
        }
    }
}
