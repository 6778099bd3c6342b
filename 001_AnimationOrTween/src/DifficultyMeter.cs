/*
 * Positions a marker sprite along a horizontal bar between two endpoint objects, according to a
 * fraction.
 */
using UnityEngine;

    public class DifficultyMeter : MonoBehaviour
    {
        [SerializeField] private UISprite difficultyMarker = null; // see inspector
        [SerializeField] private GameObject minDifficultySpan = null; // see inspector
        [SerializeField] private GameObject maxDifficultySpan = null; // see inspector

        private float distanceOfBar;


        private void OnEnable() {
            // Bar length is cached on enable, so endpoints moved later are not reflected until the
            // next enable.
            distanceOfBar = maxDifficultySpan.transform.localPosition.x - minDifficultySpan.transform.localPosition.x;
        }

        public void UpdateMarker (float percentage) {
			percentage = Mathf.Clamp01 (percentage);
            Vector3 targetPos = difficultyMarker.gameObject.transform.localPosition;
			// For example, endpoints at x -100 and 100 with 0.25 put the marker at -50.
			targetPos.x = minDifficultySpan.transform.localPosition.x + distanceOfBar * percentage;
            difficultyMarker.gameObject.transform.localPosition = targetPos;
        }
    }
