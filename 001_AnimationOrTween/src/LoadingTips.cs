/*
 * Shows a shuffled copy of the serialized tips in a label, changing every tipInterval seconds and
 * wrapping after the last tip. Each enable reshuffles and restarts the coroutine, and each disable
 * stops it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingTips : MonoBehaviour
{
    [SerializeField]
    private float tipInterval = 3.0f; // in seconds
    [SerializeField]
    private string[] tipStrings;
    [SerializeField]
    private UILabel tipLabel;

    private List<string> orderedTips;

    private void OnEnable()
    {
        orderedTips = new List<string>(tipStrings);
        Util.Shuffle(orderedTips);
        StopCoroutine("ShowTip");
        StartCoroutine("ShowTip");
    }

    private void OnDisable()
    {
        StopCoroutine("ShowTip");
    }

    IEnumerator ShowTip()
    {
        int index = 0;
        while (true)
        {
            tipLabel.text = PriroRex.String(orderedTips[index]);
            yield return new WaitForSeconds(tipInterval);

            // With three tips the index runs 0, 1, 2, 0.
            index = (index == orderedTips.Count - 1) ? 0 : index + 1;
        }
    }
}
