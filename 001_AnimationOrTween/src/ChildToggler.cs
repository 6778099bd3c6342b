/*
 * Activates the entry of children that matches obj and deactivates every other one; an obj not in
 * the array leaves all of them inactive.
 */
using UnityEngine;

public class ChildToggler : MonoBehaviour {
    public GameObject[] children;
    public void ToggleChild(GameObject obj) {
        foreach (GameObject child in children) {
            if (obj == child) {
                child.SetActive(true);
            } else {
                child.SetActive(false);
            }
        }
    }
}
