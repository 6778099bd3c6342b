/*
 * Exposes a serialized list of textures for other components to read.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlternateTexture : MonoBehaviour 
{
	public List<Texture> AvailableTextures;
}
