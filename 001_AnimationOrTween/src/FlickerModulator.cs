/*
 * Produces a randomized flickering value each frame: Update counts a timer down by the frame time,
 * and when it passes zero Reset draws a new high, low, duration and decay from the ranges and
 * starts the next loop, while the type shapes the value between low and high.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FlickerModulator
{
	public bool use;
	public FlickerType type;
	public Vector2 rangeLow;
	public Vector2 rangeHigh;
	public Vector2 timingRange;
	public Vector2 decayRange;
	public int numLoops;
	public float periodOffset;

	private float currentValue;
	private float currentTime;
	private float currentTimeMax;
	private float high;
	private float low;
	private float decay;
	private bool altCycle;

	public float initialDelay = -1f;
	private int loopIndex = -1;

	public float GetValue()
	{
		return currentValue;
	}

	public bool IsActive()
	{
		// A numLoops of zero or less loops forever; with 3, loops 0 to 2 run, and once loopIndex
		// reaches 3 the value freezes.
		return numLoops <= 0 || loopIndex < numLoops;
	}

	public void Reset()
	{
		// A positive initialDelay is spent once before the first loop, and flipping altCycle makes
		// the next Reset start loop 0.
		if (loopIndex == -1 && initialDelay > 0f && !altCycle)
		{
			currentTime = initialDelay;
			altCycle = !altCycle;
			return;
		}

		loopIndex++;
		altCycle = !altCycle;
		high = Mathf.Lerp(rangeHigh.x, rangeHigh.y, UnityEngine.Random.Range(0f, 1f));
		low = Mathf.Lerp(rangeLow.x, rangeLow.y, UnityEngine.Random.Range(0f, 1f));
		currentTimeMax = UnityEngine.Random.Range(timingRange.x, timingRange.y);
		currentTime = currentTimeMax;
		decay = UnityEngine.Random.Range(decayRange.x, decayRange.y);
		currentValue = high;
	}

	public float Update()
	{
		// The output stays 0 during the initial delay.
		if (loopIndex == -1 && initialDelay > 0f)
		{
			UpdateTime();
			return 0f;
		}

		if (!IsActive())
			return currentValue;

		UpdateTime();

		switch (type)
		{
			case FlickerType.Lerp:
				// currentTime runs down from currentTimeMax to 0, so the value moves from high to
				// low.
				currentValue = Mathf.Lerp(low, high, currentTime / currentTimeMax);
				break;
			case FlickerType.Decay:
				currentValue = Mathf.Clamp(currentValue - decay * Time.deltaTime, low, high);
				break;
			case FlickerType.Sine:
				currentValue = (Mathf.Sin(currentTime / currentTimeMax * Mathf.PI * 2f + periodOffset * Mathf.PI * 2f) + 1f) * 0.5f * (high - low) + low;
				break;
			case FlickerType.Saw:
				if (altCycle)
					currentValue = Mathf.Lerp(low, high, currentTime / currentTimeMax);
				else
					currentValue = Mathf.Lerp(high, low, currentTime / currentTimeMax);
				break;
			case FlickerType.Square:
				currentValue = altCycle ? low : high;
				break;
		}

		return currentValue;
	}

	private void UpdateTime()
	{
		currentTime -= Time.deltaTime;
		if (currentTime < 0f)
			Reset();
	}
}
