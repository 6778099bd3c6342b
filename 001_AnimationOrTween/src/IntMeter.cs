/*
 * Shows the first val notch sprites and hides the others, with val clamped to between 0 and the
 * notch count; for example, 3 with 5 notches shows notches 0 to 2.
 */
using UnityEngine;

public class IntMeter : MonoBehaviour
{
    public UISprite[] notchSprites;

    public void SetValue(int val)
    {
        val = Mathf.Clamp(val, 0, notchSprites.Length);

        for (int i = 0; i < notchSprites.Length; i++)
        {
            notchSprites[i].gameObject.SetActive(i < val);
        }
    }
}
