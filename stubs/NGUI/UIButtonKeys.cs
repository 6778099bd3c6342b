// Replaces NGUI: UIButtonKeys, keyboard and controller navigation between buttons. Headless there are no keys to navigate with; the game only enables and disables it.
using UnityEngine;

public class UIButtonKeys : MonoBehaviour
{
}
