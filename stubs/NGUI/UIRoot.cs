// Replaces NGUI: UIRoot, the top of a UI hierarchy. Nothing is scaled headless; it only marks the root.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
