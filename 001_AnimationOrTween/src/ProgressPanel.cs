/*
 * Maps per-section progress onto a single slider. The work is split into equal sections, and
 * SetProgress places the bar within the current section. Awake sets the static Instance.
 */
using UnityEngine;

public class ProgressPanel : MonoBehaviour, IProgressIndicator
{
	[SerializeField]
	private UILabel message;
	
	[SerializeField]
	private UISlider progressBar;

	private int currentSection;
	private int totalSections = 1;
	
	public static ProgressPanel Instance { get; private set; }
	
	public void Awake()
	{
		Instance = this;
	}
	
	public void SetTotalSections(int totalSections)
	{
		// Clamped to at least 1 so the division in CalculateTotalProgressForSectionProgress never
		// uses zero.
		this.totalSections = Mathf.Max(totalSections, 1);
	}

	public void SetCurrentSection(int currentSection)
	{
		this.currentSection = currentSection;

		if (this.currentSection >= totalSections)
		{
			Debug.LogWarning("currentSectionNumber (" + currentSection + ") >= totalSections (" + totalSections + ")", this);
			// Only overflow is clamped, down to the last section; negative values pass through
			// unchanged.
			this.currentSection = totalSections - 1;
		}
	}

	public void SetText(string text)
	{
		message.text = text;
	}

	public void SetProgress(float progress)
	{
		progressBar.value = CalculateTotalProgressForSectionProgress(progress);
	}

	private float CalculateTotalProgressForSectionProgress(float sectionProgress)
	{
		// Example: 4 sections, current section 2 and progress 0.5 give 0.25*2 + 0.25*0.5 = 0.625.
		float progressPerSection = 1f / totalSections;
		float totalSectionsProgress = progressPerSection * currentSection;
		float totalCurrentSectionProgress = progressPerSection * sectionProgress;

		return totalSectionsProgress + totalCurrentSectionProgress;
	}
}
