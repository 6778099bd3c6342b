/*
 * Maps numeric icon ids to sprite names from an inspector-filled list and builds NGUI sprite
 * objects for them. Id 0, unlisted ids and blank names all fall back to "unknown_reward".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IdToSpriteLookup {
    public int id;
    public string spriteName;
}

public class IconFactory : MonoBehaviour {
	public UIAtlas atlas;
	public List<IdToSpriteLookup> sprites;
	
	public string GetSpriteNameForIconId(int id) {
		if (id == 0) {
			return "unknown_reward";
		}
		
		var s = sprites.FirstOrDefault(x=>x.id == id);
		if (s == null) {
			return "unknown_reward";
		}
		
		if (string.IsNullOrEmpty(s.spriteName)) {
			return "unknown_reward";
		}
		
		return s.spriteName;
	}
	
	//spit out a gameobject that has the same perspective as the parent
	public GameObject SpawnIconImmediately(int id, GameObject parent) {
		// Id 0 yields no object, while any other unknown id gets the fallback sprite. A child
		// takes the parent's layer and sits at its origin with identity rotation and unit scale.
		if (id == 0) {
			return null;
		}
		
		var s = GetSpriteNameForIconId(id);
		
		var g = new GameObject(s);
		var i = NGUITools.AddSprite(g, atlas, s);
		i.MakePixelPerfect();

		if (parent != null) {
			i.depth = 20;
			g.transform.parent = parent.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localRotation = Quaternion.identity;
			g.transform.localScale = Vector3.one;
			g.layer = parent.layer;
			
			i.gameObject.layer = parent.layer;
		}
		
		return g;
	}
}
