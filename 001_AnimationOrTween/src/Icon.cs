using UnityEngine;

/// <summary>
/// Base class for an item that has a small UISprite icon. e.g. a Skill icon, a prop icon in a shop. Utilize
/// cross-atlas sprites well with this class to support different icon sizes e.g. small 64x64 icon, normal icon with
/// a 128x128 size
/// </summary>
public class Icon : MonoBehaviour
{
	/// <summary>
	/// Every getter below gives a fallback value when no sprite is assigned: empty name, zero size,
	/// white or null atlas.
	/// </summary>
	[SerializeField]
	private UISprite sprite;

	public string GetSpriteName()
	{
		if (sprite != null)
		{
			return sprite.spriteName;
		}

		return string.Empty;
	}

	public Vector2 GetSpriteSize()
	{
		if (sprite != null)
		{
			return new Vector2(sprite.width, sprite.height);
		}

		return Vector2.zero;
	}

	/// <summary>
	/// Retrieves the color of the sprite
	/// </summary>
	public Color GetSpriteColor()
	{
		if (sprite != null)
		{
			return sprite.color;
		}

		return Color.white;
	}

	public UIAtlas GetAtlas()
	{
		if (sprite != null)
		{
			return sprite.atlas;
		}

		return null;
	}
}
