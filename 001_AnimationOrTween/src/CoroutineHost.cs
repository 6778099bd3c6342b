using UnityEngine;

/// <summary>
/// An empty behaviour that runs coroutines on an object of their own, since the MonoBehaviour base
/// itself can't be added as a component.
/// </summary>
public class CoroutineHost : MonoBehaviour
{
}
