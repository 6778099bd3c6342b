/*
 * Drives warning visuals on UI widgets. Update runs a timer that loops over timerInterval and
 * samples two ParticleModulators to compute a pulsing danger color and scale, and counts down a
 * punch timer started by Punch. Callers then apply either the pulse, chosen by comparing a value
 * with a threshold, or the punch, which fades from full effect back to normal as its timer runs
 * out.
 */
using UnityEngine;

public class DangerModulator : MonoBehaviour
{
	[SerializeField]
	private ParticleModulator dangerModulatorColor;

	[SerializeField]
	private ParticleModulator dangerModulatorScale;

	[SerializeField]
	public float timerInterval = 2f;

	[SerializeField]
	private float punchTimerInterval = 2f;

	[SerializeField]
	private Color normalColor = Color.white;

	[SerializeField]
	private Color dangerColor = Color.red;

	[SerializeField]
	private Vector3 dangerScaleMin = new Vector3(1f, 1f, 1f);

	[SerializeField]
	private Vector3 dangerScaleMax = new Vector3(1.2f, 1.2f, 1.2f);

	[SerializeField]
	private Vector3 punchScale = new Vector3(1.5f, 1.5f, 1.5f);

	private float timer;

	private Color dngColor;

	private Vector3 dngScale;

	/// <summary>
	/// Starts below zero so no punch shows until Punch is called.
	/// </summary>
	private float punchTimer = -1f;

	private void Start()
	{
		this.timer = 0f;
	}

	private void Update()
	{
		this.timer += Time.deltaTime;
		// Subtracting the interval instead of zeroing keeps the pulse phase continuous across the
		// wrap.
		if (this.timer > this.timerInterval)
		{
			this.timer -= this.timerInterval;
		}
		if (this.punchTimer > 0f)
		{
			this.punchTimer -= Time.deltaTime;
		}
		// A modulator value of 0 gives dangerColor and dangerScaleMin, and 1 gives normalColor and
		// dangerScaleMax.
		this.dngColor = Color.Lerp(this.dangerColor, this.normalColor, this.dangerModulatorColor.GetValue(0f, this.timer / this.timerInterval));
		this.dngScale = Vector3.Lerp(this.dangerScaleMin, this.dangerScaleMax, this.dangerModulatorScale.GetValue(0f, this.timer / this.timerInterval));
	}

	public void Punch()
	{
		this.punchTimer = this.punchTimerInterval;
	}

	public void ModulatePunchAll(UIWidget widget)
	{
		this.ModulatePunchColor(widget);
		this.ModulatePunchScale(widget.gameObject);
	}

	public void ModulateAll(UIWidget widget, float val, float dangerVal)
	{
		// ModulateColor and ModulateScale choose the danger or the normal look themselves.
		this.ModulateColor(widget, val, dangerVal);
		this.ModulateScale(widget.gameObject, val, dangerVal);
	}

	public void ModulatePunchColor(UIWidget widget)
	{
		if (widget == null)
		{
			return;
		}
		// Right after Punch the ratio is 1, giving full dangerColor, which fades to normal; once
		// the timer is 0 or below, normalColor is used.
		Color color = Color.Lerp(this.normalColor, this.dangerColor, this.punchTimer / this.punchTimerInterval);
		widget.color = ((this.punchTimer > 0f) ? color : this.normalColor);
	}

	public void ModulateColor(UIWidget widget, float val, float dangerVal)
	{
		if (widget == null)
		{
			return;
		}
		// Pulses only below the threshold: val 20 with dangerVal 25 shows the danger pulse, while
		// 25 or more shows normal.
		widget.color = ((val < dangerVal) ? this.dngColor : this.normalColor);
	}

	public void ModulatePunchScale(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		// With interval 2 and 1 s left the ratio is 0.5, halfway from 1 to punchScale, so 1.25
		// with the default punchScale.
		Vector3 scale = Vector3.Lerp(new Vector3(1f, 1f, 1f), this.punchScale, this.punchTimer / this.punchTimerInterval);
		obj.transform.localScale = ((this.punchTimer > 0f) ? scale : Vector3.one);
	}

	public void ModulateScale(GameObject obj, float val, float dangerVal)
	{
		if (obj == null)
		{
			return;
		}
		obj.transform.localScale = ((val < dangerVal) ? this.dngScale : Vector3.one);
	}
}
