/*
 * Turns server achievement events into popups shown one at a time. AttachEvents subscribes two
 * handlers. One stores the achievement list and the countdown timers. The other queues each
 * completed stage and tries to show it at once. TryShowAchievement dequeues only while the popup
 * panel is disabled, so entries left waiting are shown only when it is called again later.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public sealed class AchievementController
{
	/// <summary>
	/// Identifies one completed stage; both fields must match an entry in ClientAchievements for a
	/// popup to appear.
	/// </summary>
	private sealed class CompletedAchievementQueueData
	{
		public int AchievementId { get; set; }
		public int StageIndex { get; set; }
	}

	public TimeSpan TimeUntilNextDaily { get; private set; }
	public TimeSpan TimeUntilNextEvent { get; private set; }
	public List<ClientAchievementData> ClientAchievements { get; private set; }
	/// <summary>
	/// FIFO, so popups appear in the order the completions arrived.
	/// </summary>
	private Queue<CompletedAchievementQueueData> achievementDisplayQueue = new Queue<CompletedAchievementQueueData>();

	public AchievementController()
	{
	}

	public void AttachEvents(Game game)
	{
		game.ServerEvents.AchievementComplete += OnAchievementComplete;
		game.ServerEvents.ReceivedUserAchievementData += OnReceivedUserAchievementData;
	}

	private void OnAchievementComplete(int achievementId, int stageIndex)
	{
		CompletedAchievementQueueData queueData = new CompletedAchievementQueueData() { AchievementId = achievementId, StageIndex = stageIndex };
		achievementDisplayQueue.Enqueue(queueData);

		// If a popup is already on screen, this returns false and the entry stays queued.
		TryShowAchievement();
	}

	public bool TryShowAchievement()
	{
		// An enabled UIPanel on the popup means one is still showing; the queue is left untouched.
		if (GameController.Instance.UIManager.AchievementPopup.gameObject.GetComponent<UIPanel>().enabled)
		{
			return false;
		}

		if (achievementDisplayQueue.Count > 0)
		{
			CompletedAchievementQueueData data = achievementDisplayQueue.Dequeue();
			DisplayAchievementComplete(data.AchievementId, data.StageIndex);
			return true;
		}

		return false;
	}

	private void DisplayAchievementComplete(int achievementId, int stageIndex)
	{
		// If no entry matches, the error is logged and the dequeued entry is dropped, not
		// requeued.
		ClientAchievementData clientData = ClientAchievements.FirstOrDefault(x => x.achievementId == achievementId && x.stageIndex == stageIndex);
		if (clientData == null)
		{
			Debug.LogError("Failed to find client achievement data for an achievement with id " + achievementId + " and stage index " + stageIndex);
			return;
		}

		// The generated description won't really fit here, so build something custom at runtime for popup text
		string description;
		if (clientData.stageGoalType == AchievementGoalType.TimeInZone)
		{
			// The goal condition is read as seconds, e.g. 90 becomes a 1m30s span, which is passed
			// through PriroRex.TimeSpanMinutes.
			TimeSpan duration = new TimeSpan(0, 0, clientData.stageGoalCondition);
			description = PriroRex.String(clientData.stageDescription, PriroRex.TimeSpanMinutes(duration));
		}
		else
		{
			description = PriroRex.String(clientData.stageDescription, clientData.stageGoalAmount.ToString(), clientData.stageGoalAmount.ToString());
		}

		// If it's one of these types, an indicator to the user that they just finished something timed-gated
		string subDescription = clientData.achType == AchievementType.Daily ? PriroRex.String("UI_ACHIEVEMENT_TYPE_DAILY") : clientData.achType == AchievementType.Event ? PriroRex.String("UI_ACHIEVEMENT_TYPE_EVENT") : string.Empty;

		GameController.Instance.UIManager.StartAchievementsPopup(clientData.iconId, subDescription, description);
	}

	private void OnReceivedUserAchievementData(AchievementDataReceivedEventArgs eventArgs)
	{
		// Each message replaces the whole list and both timers rather than merging.
		ClientAchievements = eventArgs.achievements;
		TimeUntilNextDaily = eventArgs.timeUntilNextDaily;
		TimeUntilNextEvent = eventArgs.timeUntilNextEvent;
	}
}
