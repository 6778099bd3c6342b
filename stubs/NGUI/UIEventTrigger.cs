// Replaces NGUI: UIEventTrigger, which runs EventDelegate lists for the events UICamera sends to its object.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    /// <summary>The trigger whose list is running (null otherwise).</summary>
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    // Like Unity's SendMessage, this runs whether or not the trigger is enabled; the handlers
    // check current.enabled themselves.
    void OnClick()
    {
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}
