/*
 * Serializable record tying an ActionEffectAnimation value to a list of animation names and a
 * full-body flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Photon.MmoDemo.Common;

[Serializable]
public class ActionAnimationName {
	public ActionEffectAnimation action;
	public bool isFullBodyAnimation;
	public List<string> animNames = new List<string>();
}
