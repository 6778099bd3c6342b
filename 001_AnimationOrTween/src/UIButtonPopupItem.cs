/*
 * Holds a public reference to a label for a popup button item.
 */
using UnityEngine;

public class UIButtonPopupItem : MonoBehaviour
{
    public UILabel buttonLabel;
}
