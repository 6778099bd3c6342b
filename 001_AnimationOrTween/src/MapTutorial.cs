/*
 * Serializable holder of two Inspector-hidden stage buttons and three Action callback fields.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class MapTutorial
{
	[HideInInspector]
	public UIButton stageButton;

	[HideInInspector]
	public UIButton playStageButton;

	public Action mapReady;

	public Action stageClicked;

	public Action playStageClicked;
}
