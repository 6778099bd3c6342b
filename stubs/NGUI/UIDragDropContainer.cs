// Replaces NGUI: UIDragDropContainer, a place where dragged items can be dropped.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
    /// <summary>Dropped items become children of this (of the container itself if not set).</summary>
    public Transform reparentTarget;
}
