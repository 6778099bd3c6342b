/*
 * Runs EventDelegate lists when a collider on the same layer as this object enters or leaves its
 * trigger, and by default deactivates the object afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public List<EventDelegate> onTriggerEnter = new List<EventDelegate>();
    public List<EventDelegate> onTriggerExit = new List<EventDelegate>();

    public bool deactivateAfterEnter = true;
    public bool deactivateAfterExit = true;

    void OnTriggerEnter(Collider collider)
    {
        // Colliders on any other layer are ignored.
        if (gameObject.layer != collider.gameObject.layer)
        {
            return;
        }

        EventDelegate.Execute(onTriggerEnter);

        if (deactivateAfterEnter)
        {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (gameObject.layer != collider.gameObject.layer)
        {
            return;
        }
        EventDelegate.Execute(onTriggerExit);

        if (deactivateAfterExit)
        {
            gameObject.SetActive(false);
        }
    }
}
