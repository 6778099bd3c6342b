/*
 * Passes a string straight to its serialized attribute label.
 */
using UnityEngine;

public class HeroListItemAttribute : MonoBehaviour
{
    [SerializeField]
    private UILabel attributeText;

    public void SetText(string str)
    {
        attributeText.text = str;
    }
}
