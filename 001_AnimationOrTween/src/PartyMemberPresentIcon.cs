using UnityEngine;

public class PartyMemberPresentIcon : MonoBehaviour {
    [SerializeField]
    private MeshRenderer checkboxEmpty;
    [SerializeField]
    private MeshRenderer checkboxChecked;

    /// <summary>
    /// Exactly one of the two renderers is visible: the checked one when present, otherwise the
    /// empty one.
    /// </summary>
    public void SetPresent(bool present) {
        checkboxChecked.enabled = present;
        checkboxEmpty.enabled = !present;
    }
}
