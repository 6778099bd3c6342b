/*
 * Holds one callback to invoke when the back button is pressed.
 */
using System;

public sealed class DeckPanelTutorialData
{
    public Action backButtonPressed;
}
