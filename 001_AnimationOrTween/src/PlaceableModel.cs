/*
 * Placeable model whose guid sits in a hidden serialized field. The ModelGuid setter accepts
 * changes only inside the editor; elsewhere it logs an error and keeps the old value.
 */
using UnityEngine;
using Exit_Games.Logging;
using Photon.MmoDemo.Common;

public class PlaceableModel : PlaceableEntity
{
    [HideInInspector][SerializeField] 
    private int modelGuid;    

    public int ModelGuid
    {
        get { return this.modelGuid;} 
        set
        {
            // only want to allow the editor to change this
            if (!Application.isEditor)
            {
                Debug.LogError("PlaceableNPC shouldn't be able to have NpcDefinition set anywhere but the editor",this);
                return;
            }
            
            this.modelGuid= value;
        }
    }
}
