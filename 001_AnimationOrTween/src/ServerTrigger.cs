/*
 * Sends the server an enter or exit trigger operation whenever a collider enters or leaves this
 * trigger, using the Id and Type of the Actor item found under this object's parent.
 */
using UnityEngine;
using Photon.MmoDemo.Client;

public class ServerTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        Item item = transform.parent.GetComponentInChildren<Actor>().Item;
        Operations.EnterTrigger(item.Id, item.Type);
    }

    void OnTriggerExit(Collider collider)
    {
        Item item = transform.parent.GetComponentInChildren<Actor>().Item;
        Operations.ExitTrigger(item.Id, item.Type);
    }
}
