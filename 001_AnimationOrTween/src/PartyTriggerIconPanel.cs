/*
 * Shows one checkbox icon per party member in a row and ticks the first NumPresent of them.
 * Setting NumInParty rebuilds the icons, all unticked. Setting NumPresent only re-ticks the
 * existing icons, and only when the value changes. So after a rebuild the ticks stay empty until
 * NumPresent is set to a different value.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyTriggerIconPanel : ScreenspaceActorFollower {
    [SerializeField]
    private GameObject iconPrefab;

    private List<PartyMemberPresentIcon> icons;

    /// <summary>
    /// Icon i sits at local x = 17 * i, so the third icon is at 34.
    /// </summary>
    private static float xSpacing = 17f;

    private int _numInParty = 0;
    public int NumInParty {
        get { return _numInParty; }
        set {
            // Assigning the current count does nothing, so no rebuild happens.
            if (_numInParty != value) {
                _numInParty = value;
                Clear();
                if (icons == null) {
                    icons = new List<PartyMemberPresentIcon>();
                }
                for (int i = 0; i < _numInParty; i++) {
                    GameObject newIcon = Instantiate(iconPrefab) as GameObject;
                    if (newIcon != null) {
                        newIcon.transform.parent = transform;
                        newIcon.transform.position = Vector3.zero;
                        newIcon.transform.localPosition = Vector3.zero;
                        PartyMemberPresentIcon iconComp = newIcon.GetComponent<PartyMemberPresentIcon>();
                        icons.Add(iconComp);
                        iconComp.SetPresent(false);
                        Vector3 pos = newIcon.transform.localPosition;
                        pos.x = xSpacing * i;
                        newIcon.transform.localPosition = pos;
                    }
                }
            }
        }
    }

    private int _numPresent = 0;
    public int NumPresent {
        get { return _numPresent; }
        set {
            if (_numPresent != value) {
                _numPresent = value;
                for (int i = 0; i < NumInParty; i++) {
                    // Example: NumInParty 4, NumPresent 2 ticks icons 0 and 1 and clears icons 2
                    // and 3.
                    if (i < _numPresent) {
                        icons[i].SetPresent(true);
                    } else {
                        icons[i].SetPresent(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the icon objects and empties the list but leaves _numInParty unchanged.
    /// </summary>
    public void Clear() {
        if (icons != null) {
            foreach (PartyMemberPresentIcon icon in icons) {
                Destroy(icon.gameObject);
            }
            icons.Clear();
        }
    }
}
