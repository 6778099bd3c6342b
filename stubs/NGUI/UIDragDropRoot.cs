// Replaces NGUI: UIDragDropRoot, the object dragged items are parented to while they are dragged.
using UnityEngine;

public class UIDragDropRoot : MonoBehaviour
{
    public static Transform root;

    void OnEnable()
    {
        root = transform;
    }

    void OnDisable()
    {
        if (root == transform)
        {
            root = null;
        }
    }
}
