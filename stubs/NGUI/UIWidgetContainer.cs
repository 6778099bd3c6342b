// Replaces NGUI: UIWidgetContainer, the common base of NGUI's interaction scripts (buttons, toggles, grids, tables).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
