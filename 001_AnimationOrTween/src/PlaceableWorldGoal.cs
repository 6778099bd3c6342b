using System.Collections.Generic;
using UnityEngine;

public class PlaceableWorldGoal : PlaceableEntity
{
		[HideInInspector]
		public string Title;

		// This will allow us to create a new Quest/Dungeon Recommendation entry that uses the currently existing
		// localized text.  This would be used if the title was changed in some way after the quests were created.
		// The localization creation will use the Quest Log key for the Title if this is set to true
		// Will do nothing if Quests or Recommendations were already created/enabled
		[HideInInspector, SerializeField]
		public bool UseExistingLocalizationKey;

		[SerializeField]
		private List<PlaceableEntity> worldGoalUpdatedEventTargets = new List<PlaceableEntity>();

		[SerializeField]
		private List<PlaceableEntity> worldGoalCompletedEventTargets = new List<PlaceableEntity>();

		// If this is > 1 will only progress worldgoal elements with a NumTasks > TargetOccurances
		public int TargetOccurances = 1;

		private void OnDrawGizmos()
		{
				DrawGizmos(false);
		}

		private void OnDrawGizmosSelected()
		{
				DrawGizmos(true);
		}

		private void DrawGizmos(bool isSelected)
		{
				if (worldGoalUpdatedEventTargets != null)
				{
						foreach (PlaceableEntity target in worldGoalUpdatedEventTargets)
						{
								// Both lists are drawn the same way, so green arrows don't show
								// which event a target belongs to.
								if (target != null)
								{
										// Targets sitting at this exact position are skipped,
										// since an arrow of zero length can't be drawn.
										if ((transform.position - target.transform.position).magnitude > float.Epsilon)
										{
												Gizmos.color = Color.green;
												Util.DrawGizmoArrow(transform.position, target.transform.position, null, 0.5f, 0.5f, isSelected);
										}
								}
						}
				}

				if (worldGoalCompletedEventTargets != null)
				{
						foreach (PlaceableEntity target in worldGoalCompletedEventTargets)
						{
								if (target != null)
								{
										if ((transform.position - target.transform.position).magnitude > float.Epsilon)
										{
												Gizmos.color = Color.green;
												Util.DrawGizmoArrow(transform.position, target.transform.position, null, 0.5f, 0.5f, isSelected);
										}
								}
						}
				}
		}
}
