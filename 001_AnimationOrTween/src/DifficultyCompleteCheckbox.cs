/*
 * Shows or hides a checkmark object; Activate makes it visible at four times its size and uses
 * iTween to bounce its local x and y scale back to 1 over 0.75 seconds.
 */
using System.Collections;
using UnityEngine;


    public class DifficultyCompleteCheckbox : MonoBehaviour
    {
        const float transitionTime = .75f;
        const float startScale = 4f;
        [SerializeField]GameObject checkObj = null; 

        public void Reset()
        {
            NGUITools.SetActive(checkObj, false);
        }

        public void Activate()
        {
            NGUITools.SetActive(checkObj, true);

            checkObj.transform.localScale = new Vector3(startScale, startScale, 1);
            Hashtable hash = new Hashtable();
            hash.Add("time", transitionTime);
            hash.Add("easetype", iTween.EaseType.easeOutBounce);
            hash.Add("islocal", true);
            hash.Add("x", 1f);
            hash.Add("y", 1f);
            // z was just set to 1, so the depth scale stays 1 during the tween.
            hash.Add("z", checkObj.transform.localScale.z);
            iTween.ScaleTo(checkObj, hash);
        }
    }
