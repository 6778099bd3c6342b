/*
 * Serializable pairing of one EmoteAnimation value with one animation name.
 */
using System;

using UnityEngine;

using Photon.MmoDemo.Common;

[Serializable]
public class EmoteAnimationName {
	
	public EmoteAnimation action;
	public string animName;
}
