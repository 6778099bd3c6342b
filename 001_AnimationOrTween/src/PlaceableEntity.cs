using UnityEngine;
using Photon.MmoDemo.Common;

[ExecuteInEditMode]
public abstract class PlaceableEntity : MonoBehaviour
{
#pragma warning disable 169
	[HideInInspector][SerializeField]
	private GameObject childInEditorRepresentation;
#pragma warning restore 169

    [HideInInspector]
    public int Id;

    void Awake()
    {
        // Placement markers exist only for authoring, so in play mode the whole object is removed.
        if (Application.isPlaying)
        {
            Destroy(this.gameObject);
        }
        else
        {
            // clean up a visualization model that was created in the editor from a prefab. These prefabs are
            // temporary and should not be part of our Scene data.
            this.CleanUpEditorVisulizationModel();
        }
    }

    public void CleanUpEditorVisulizationModel()
    {
        // Only the stored child reference is destroyed, and it is cleared so a second call does
        // nothing.
        if (this.childInEditorRepresentation != null)
        {
            GameObject.DestroyImmediate(this.childInEditorRepresentation);
            this.childInEditorRepresentation = null;
        }
    }
}
