/*
 * Maps each particle attach point kind to the list of GameObjects assigned to it in the Inspector,
 * so other components can look up bones by kind. Awake builds the dictionary, and it stays null
 * until Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Effects/Attach Points")]
public class AttachPoints : MonoBehaviour
{
    public Dictionary<Util.AttachPoint, List<GameObject>> AttachPointDictionary;

    [SerializeField]
    private List<GameObject> EnergySourcePoints;
    [SerializeField]
    private List<GameObject> OsmosisPoints;
    [SerializeField]
    private List<GameObject> CastPoints;
    [SerializeField]
    private List<GameObject> ContactPoints;
    [SerializeField]
    private List<GameObject> ContactPoints2;
    [SerializeField]
    private List<GameObject> ContactPoints3;
    [SerializeField]
    private List<GameObject> DebuffOriginPoints;

    private void Awake()
    {
        // Seven kinds are keyed here. Looking up any other kind with the indexer throws
        // KeyNotFoundException. The serialized lists are stored by reference.
        AttachPointDictionary = new Dictionary<Util.AttachPoint, List<GameObject>>();
        AttachPointDictionary.Add(Util.AttachPoint.Particle_EnergySource, EnergySourcePoints);
        AttachPointDictionary.Add(Util.AttachPoint.Particle_Osmosis, OsmosisPoints);
        AttachPointDictionary.Add(Util.AttachPoint.Particle_CastPoint, CastPoints);
        AttachPointDictionary.Add(Util.AttachPoint.Particle_ContactPoint, ContactPoints);
        AttachPointDictionary.Add(Util.AttachPoint.Particle_ContactPoint2, ContactPoints2);
        AttachPointDictionary.Add(Util.AttachPoint.Particle_ContactPoint3, ContactPoints3);
        AttachPointDictionary.Add(Util.AttachPoint.Particle_DebuffOrigin, DebuffOriginPoints);
    }
}
