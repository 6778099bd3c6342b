/*
 * Serializable pairing of an event difficulty with its button and highlight sprite; Highlight
 * toggles the sprite's GameObject.
 */
using System;
using Photon.MmoDemo.Common;
using UnityEngine;

[Serializable]
public sealed class MapDifficultyData
{
	[SerializeField]
	public EventDifficulty difficulty;

	[SerializeField]
	public UIButton button;

	[SerializeField]
	public UISprite highlightSprite;

	public void Highlight(bool show)
	{
		NGUITools.SetActive(highlightSprite.gameObject, show);
	}
}
