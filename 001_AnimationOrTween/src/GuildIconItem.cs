/*
 * Raises ListItemSelected with this item only when the toggle turns on. It reads UIToggle.current,
 * so it must be called from a toggle's change callback.
 */
using System;
using UnityEngine;

public class GuildIconItem : MonoBehaviour
{
    public int IconId;

    public event Action<GuildIconItem> ListItemSelected;

    public void OnToggleValueChanged()
    {
        if (ListItemSelected != null && UIToggle.current.value)
        {
            ListItemSelected(this);
        }
    }
}
