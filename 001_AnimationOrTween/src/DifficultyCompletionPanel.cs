/*
 * Shows three difficulty checkmarks after a dungeon run, lighting them one at a time up to the
 * completed difficulty. Pressing OK returns to town.
 */
using UnityEngine;
using Photon.MmoDemo.Common;
public class DifficultyCompletionPanel : NGPanel
{
    [SerializeField] DifficultyCompleteCheckbox easyCheckBox;
    [SerializeField] DifficultyCompleteCheckbox mediumCheckBox;
    [SerializeField] DifficultyCompleteCheckbox hardCheckBox;

    public void Init(EventDifficulty difficultyCompleted)
    {
        // Easy is not reset because every Init activates it. Medium and hard are cleared so a
        // reused panel keeps no old marks.
        mediumCheckBox.Reset();
        hardCheckBox.Reset();

        ActivateEasyCheckbox();
        // Depends on the enum order Easy < Medium < Hard. For example, Medium lights easy now and
        // medium after 0.5 s, and leaves hard cleared. Invoke finds the methods by name string.
        if(difficultyCompleted >= EventDifficulty.Medium)
            Invoke("ActivateMediumCheckbox", 0.5f);
        if(difficultyCompleted >= EventDifficulty.Hard)
            Invoke("ActivateHardCheckbox", 1.0f);
    }

    void ActivateEasyCheckbox()
    {
        easyCheckBox.Activate();
    }
    
    void ActivateMediumCheckbox()
    {
        mediumCheckBox.Activate();
    }
    
    void ActivateHardCheckbox()
    {
        hardCheckBox.Activate();
    }
        
    public void OnOkButtonPressed()
    {
        base.OnCloseButtonPressed();
        DungeonCompletionPanel.ReturnToTown();
    }
}
