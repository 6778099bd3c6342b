/*
 * Maintains on-screen arrows for server-sent points of interest and, in dungeons, for remote party
 * members. POIs are added, moved and removed by id, with a count so that repeated adds of one id
 * share one arrow until the same number of removes arrive. Party reticles and arrows are created
 * when a remote model spawns, and the arrow is dropped when the model is destroyed. Each
 * LateUpdate passes every arrow either true with the player position or false with a zero vector.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System.Collections.Generic;
using UnityEngine;

public sealed class POIController : MonoBehaviour
{
    /// <summary>
    /// Passed to IdiotArrow as icon and arrow ids; POI and party arrows share the arrow id but use
    /// different icons.
    /// </summary>
    const int POIIconGuid     = -244128465;
    const int POIPartyIconGuid= 83565297;
    const int POIArrowGuid    = 1493901007;
    
    public GameObject partyOnscreenIndicator;
    
    private class POI
    {
        public IdiotArrow POIObject;
        /// <summary>
        /// Adds for this id not yet matched by removes; the arrow is destroyed once this reaches
        /// zero.
        /// </summary>
        public int count;
    }

    private List<KeyValuePair<int, POI>> pois = new List<KeyValuePair<int, POI>>();
    /// <summary>
    /// Ids are not checked here, so a repeated spawn id adds a second entry, and a destroy removes
    /// only the first match.
    /// </summary>
    private List<KeyValuePair<int, IdiotArrow>> partyArrows = new List<KeyValuePair<int, IdiotArrow>>();

    public void OnRemotePlayerModelDestroyed(int id)
    {
        if (!GameController.IsInDungeon)
        {
            return;
        }

        int playerIndicatorIndex = this.partyArrows.FindIndex((obj) => { return obj.Key.Equals(id);} );

        if (playerIndicatorIndex < 0)
            return;

        // Only the arrow is destroyed; the reticle was parented to the model and is not tracked by
        // this class.
        this.partyArrows[playerIndicatorIndex].Value.DestroySprite();
        this.partyArrows.RemoveAt(playerIndicatorIndex);
    }
    
    public void OnRemotePlayerModelSpawned(GameObject modelObject, int id)
    {
        if (!GameController.IsInDungeon)
        {
            return;
        }
        
        this.AddPartyMemberReticle(modelObject);
        this.AddPartyMemberArrow(modelObject, id);
    }

    public IdiotArrow GetPOI(int poiId)
    {
        int index = this.pois.FindIndex((obj) => { return obj.Key.Equals(poiId);} );
        return index < 0 ? null : this.pois[index].Value.POIObject;
    }
    
    private void Awake()
    {
        // When offline, nothing is subscribed, and OnDestroy and LateUpdate check the same flag
        // before touching server events or arrows.
        if (GameController.Instance.Offline)
        {
            return;
        }
        GameController.Instance.Game.ServerEvents.POIAdded += this.AddPOI;
        GameController.Instance.Game.ServerEvents.POIUpdated += this.UpdatePOI;
        GameController.Instance.Game.ServerEvents.POIRemoved += this.RemovePOI;
    }

    private void OnDestroy()
    {
        if (GameController.Instance.Offline)
        {
            return;
        }
        GameController.Instance.Game.ServerEvents.POIAdded -= this.AddPOI;
        GameController.Instance.Game.ServerEvents.POIUpdated -= this.UpdatePOI;
        GameController.Instance.Game.ServerEvents.POIRemoved -= this.RemovePOI;
    }
    
    private void AddPOI(int poiId, float[] position, POIType type)
    {
        int index = this.pois.FindIndex((obj) => { return obj.Key.Equals(poiId);} );
        
        if (index >= 0) // A POI with this id already exists
        {
            var kvp = this.pois[index];
            // kvp is a struct copy, but its Value is the shared POI instance, so the stored count
            // does change.
            ++kvp.Value.count;
        }
        else // Create a new POI object
        {
            // The arrow uses the first add's position and type; later adds with this id keep it
            // and ignore their own position and type.
            var newPOI = IdiotArrow.ForPoint(POIIconGuid, POIArrowGuid, type, Util.ToVector3(position));
            this.pois.Add(new KeyValuePair<int, POI>(poiId, new POI { POIObject = newPOI, count = 1 }));
        }
    }

    private void UpdatePOI(int poiId, float[] position)
    {
        int index = this.pois.FindIndex((obj) => { return obj.Key.Equals(poiId);} );
        
        if (index < 0) // Don't have a POI with this id
            return;
        
        // Only the target position changes; an unknown id was dropped above without the warning
        // RemovePOI logs.
        this.pois[index].Value.POIObject.TargetPosition = Util.ToVector3(position);
    }

    private void RemovePOI(int poiId)
    {
        int index = this.pois.FindIndex((obj) => { return obj.Key.Equals(poiId);} );
        
        if (index < 0) // Don't have a POI with this id
        {
            Debug.LogWarning("tried to remove POI with id " + poiId + " that wasn't in the dictionary", this);
            return;
        }
        
        var poi = this.pois[index].Value;
        
        // After two adds the count is 2: the first remove leaves 1 and keeps the arrow, and the
        // second reaches 0 and destroys it.
        poi.count--;
        
        // If I have no more dudes
        if (poi.count <= 0)
        {
            poi.POIObject.DestroySprite();
            this.pois.RemoveAt(index);
        }
    }
    
    private void AddPartyMemberReticle(GameObject modelObject)
    {
        var newLocationIcon = (GameObject)Instantiate(this.partyOnscreenIndicator);
        // As a child at zero local offset, the reticle follows the model and is destroyed along
        // with it.
        newLocationIcon.transform.parent = modelObject.transform;
        newLocationIcon.transform.localPosition = Vector3.zero;
        newLocationIcon.transform.localRotation = Quaternion.identity;
    }
    
    private void AddPartyMemberArrow(GameObject modelObject, int id)
    {
        var newParty = IdiotArrow.ForObject(POIPartyIconGuid, POIArrowGuid, POIType.PartyMember, modelObject.transform);
        this.partyArrows.Add(new KeyValuePair<int, IdiotArrow>(id, newParty));
    }
    
    private void LateUpdate()
    {
        if (GameController.Instance.Offline)
        {
            return;
        }
        if (GameController.Instance.UIManager.HUD == null || !GameController.Instance.UIManager.HUD.Visible)
        {
            for (int i = 0, iMax = this.partyArrows.Count; i < iMax; ++i)
            {
                this.partyArrows[i].Value.Update(false, Vector3.zero);
            }
            
            for (int i = 0, iMax = this.pois.Count; i < iMax; ++i)
            {
                this.pois[i].Value.POIObject.Update(false, Vector3.zero);
            }
        }
        else
        {
            // With the HUD visible but no player component, no arrow is updated this frame.
            if (GameController.Instance.PlayerComponent == null)
                return;

            Vector3 playerPos = GameController.Instance.PlayerComponent.transform.position;
            
            for (int i = 0, iMax = this.partyArrows.Count; i < iMax; ++i)
            {
                this.partyArrows[i].Value.Update(true, playerPos);
            }
            
            for (int i = 0, iMax = this.pois.Count; i < iMax; ++i)
            {
                this.pois[i].Value.POIObject.Update(true, playerPos);
            }
        }
    }
}
