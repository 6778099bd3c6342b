// Replaces NGUI: UIEventTrigger, which runs the event lists its prefab wires when UICamera sends events to its object. No prefab is loaded here, so no list is wired and none runs.
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    /// <summary>The trigger whose list is running (null otherwise).</summary>
    public static UIEventTrigger current;
}
