/*
 * Placeable NPC data: a definition id, respawn and transition flags, area selection settings, tag
 * and exclusion-tag arrays, and event target lists. In the editor it draws every NpcSpawnArea on
 * itself or its children, with an arrow to each, plus links to its killed and spoken-to targets.
 * The Add and Remove methods replace the tag arrays with new arrays rather than editing them in
 * place.
 */
using System;
using System.Linq;
using UnityEngine;
using Photon.MmoDemo.Common;
using System.Collections.Generic;
using System.Collections;

[AddComponentMenu("Placeable Entities/NPC")]
public class PlaceableNpc : PlaceableEntity
{
	[HideInInspector]
	public int npcDefinitionId;
    
    [HideInInspector][Obsolete]
    public int levelOffset;
    [HideInInspector][Obsolete]
    public int levelVariance;

    [SerializeField]
    private bool respawnEnabled;
    [SerializeField]
    public bool spawnWithTransition=true;

    public AreaSelectionStrategy areaSelectionStrategy;
    
    [HideInInspector]
    public AreaSelectionScheme areaSelectionScheme;

    [SerializeField] 
    [HideInInspector]
    private string[] tags;

    [SerializeField] 
    [HideInInspector]
    private string[] exclusionTags;

    [HideInInspector]
    public NpcSpawnerSelectionType spawningType;

    #region NPC Event Targets

    [SerializeField]
    private List<PlaceableEntity> npcKilledEventTargets;

    [SerializeField]
    private List<PlaceableEntity> npcSpokenToEventTargets;

    #endregion

    void OnDrawGizmos()
    {
		this.DrawGizmos(false);
    }

	void OnDrawGizmosSelected()
	{
        this.DrawGizmos(true);
	}

    private void DrawGizmos(bool isSelected)
    {
        // Selected NPCs draw in full white. Otherwise faded white is passed on, and each area's
        // DrawBounds fades it once more.
        Gizmos.color = isSelected ? Color.white : Color.white.GetFadedColor(0.5f);

        // Show nested spawn volumes
        var spawnVolumes = gameObject.GetComponentsInChildren<NpcSpawnArea>();
        // GetComponentsInChildren also returns areas on this object itself.
        foreach( NpcSpawnArea spawnArea in spawnVolumes )
        {
            spawnArea.DrawBounds( isSelected );
            Util.DrawGizmoArrow( transform.position, spawnArea.gameObject.transform.position, isHighlighted: isSelected);
        }

	    Util.DrawTargetLinks(this.npcKilledEventTargets, gameObject, Color.green, isSelected);
	    Util.DrawTargetLinks(this.npcSpokenToEventTargets, gameObject, Color.green, isSelected);
    }

    public IEnumerable<string> GetTags()
    {
        // A null array yields one null element rather than an empty sequence, so callers may see a
        // null tag. An empty array yields nothing.
        if (this.tags == null)
        {
            yield return null;
            yield break;
        }

        foreach (var tag in this.tags)
        {
            yield return tag;
        }
    }

    public IEnumerable<string> GetExclusionTags()
    {
        // Follows the same rule as GetTags: a null array yields a single null.
        if (this.exclusionTags == null)
        {
            yield return null;
            yield break;
        }

        foreach (var exclusionTag in this.exclusionTags)
        {
            yield return exclusionTag;
        }
    }

    public void AddTag(string tag)
    {
        // Null or empty tags throw ArgumentException; the same check guards all four tag methods.
        if (string.IsNullOrEmpty(tag))
        {
            throw new ArgumentException("tag is null or empty");
        }

        this.AddToArray( tag, ref this.tags);
    }

    public void RemoveTag(string tag)
    {
        if (string.IsNullOrEmpty(tag))
        {
            throw new ArgumentException("tag is null or empty");
        }

        this.RemoveFromArray( tag, ref this.tags );
    }

    public void AddExclusionTag(string tag)
    {
        if (string.IsNullOrEmpty(tag))
        {
            throw new ArgumentException("tag is null or empty");
        }

        this.AddToArray( tag, ref this.exclusionTags );
    }

    public void RemoveExclusionTag(string tag)
    {
        if (string.IsNullOrEmpty(tag))
        {
            throw new ArgumentException("tag is null or empty");
        }

        this.RemoveFromArray( tag, ref this.exclusionTags );
    }

    private void AddToArray<T>(T input, ref T[] array)
    {
        // A null array becomes a one-element array. A value already present is ignored, so entries
        // added here stay unique.
        if (array == null)
        {
            array = new T[] {input};
            return;
        }

        if (array.Contains(input))
        {
            // item already exists in array
            return;
        }

        // Appends by building a new array, which is assigned back through ref to the serialized
        // field.
        array = array.Concat(Enumerable.Repeat(input, 1)).ToArray();
    }

    private void RemoveFromArray<T>(T input, ref T[] array)
    {
        if (array == null)
        {
            return;
        }

        // List.Remove drops only the first match, which is enough for entries added through
        // AddToArray. Removing the last tag leaves an empty array, not null, so the getters then
        // yield nothing.
        if (array.Contains(input))
        {
            var list = array.ToList();
            list.Remove(input);
            array = list.ToArray();
        }
    }
}
