/*
 * Starts hidden on Awake, then each button click toggles the panel shown or hidden.
 */
using UnityEngine;

public class LegendsPanel : NGPanel
{
    private void Awake()
    {
        NGUIManager.SetActive(gameObject, false, false);
    }

    public void LegendsButtonClicked()
    {
        Visible = !Visible;
    }
}
