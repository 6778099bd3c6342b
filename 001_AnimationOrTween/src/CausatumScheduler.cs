using System;
using UnityEngine;
using System.Collections.Generic;

public class CausatumScheduler : MonoBehaviour {
	
	private List<Causatum> effects = new List<Causatum>();
	
	void Update()
	{
		foreach (Causatum effect in effects.ToArray())
		{
			// Iterates a copy because removal changes the list during the loop.
			effect.remainingTime -= Time.deltaTime;
			if (effect.remainingTime <= 0)
			{
				RemoveCausatum(effect);
			}
		}
	}

	public void AddCausatum(Causatum causatum)
	{
		// Pull and Knockback share priority 3, so a new Pull also replaces a Knockback at the top.
		if (effects.Count > 0 && causatum.priority == Causatum.Priority.Knockback && effects[0].priority == Causatum.Priority.Knockback)
		{
			// remove the top one because it is also knockback
			effects[0].Cancel(); // this might not get applied, but cancel it anyways in case it actually is
			effects.RemoveAt(0);
		}
		effects.Add(causatum);
		effects.Sort();
		// Applied only when it ties the top priority, even if a longer-lasting equal effect sorts
		// ahead.
		if (effects[0].priority == causatum.priority)
		{
			causatum.Apply();
		}
	}
	
	private void RemoveCausatum(Causatum causatum)
	{
		bool wasTopOfStack = false;
		// With one effect left, nothing is reapplied after it is removed, which keeps the list
		// from being indexed while empty.
		if (effects.Count > 1 && effects[0] == causatum)
		{
			wasTopOfStack = true;
		}
		// All player effects are cleared before the next top effect is reapplied.
		GameController.Instance.PlayerComponent.ClearCausata();
		effects.Remove(causatum);
		// When a lower effect ends, a stun or slow on top, undone by ClearCausata, is applied again;
		// a pull or reposition on top is not started a second time.
		if (wasTopOfStack || (effects.Count > 0 && (effects[0].type == Causatum.Type.Stun || effects[0].type == Causatum.Type.SpeedModifier)))
		{
			effects[0].Apply();
		}
	}
	
	public float GetCompositeSpeedModifier()
	{
		// if there's multiple, use the max drag of all of them
		float maxPull = 1.0f;
		float maxSlow = 1.0f;
		foreach (Causatum effect in effects)
		{
			if (effect.type != Causatum.Type.SpeedModifier)
			{
				continue;
			}
			maxPull = Math.Min(maxPull, effect.speedModifier);
			maxSlow = Math.Max(maxSlow, effect.speedModifier);
		}
		return maxPull * maxSlow;
	}
}
