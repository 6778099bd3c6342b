/*
 * When it starts, scales the object from zero to full size over the spawn time and then removes
 * this component.
 */
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;


class TransitionIn : MonoBehaviour
{
    void Start()
    {
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, new Vector3(1.0f, 1.0f, 1.0f), GameConstants.SpawnTime);
        Destroy(this);
    }
}
