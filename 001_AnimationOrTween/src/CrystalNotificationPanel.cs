/*
 * Keeps a badge count equal to ready crystal work. The count adds empty summon slots that are
 * unlocked and can be filled by owned crystals to summons whose completion time has passed. It is
 * recomputed on enable, on each user-info event and on each inventory update. When a summon is
 * still running, a single delayed refresh is scheduled for the soonest completion, so the badge
 * updates without any server event.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

public class CrystalNotificationPanel : NotificationPanel
{
	private void OnEnable()
	{
		// The badge starts at zero on every enable and is recomputed below.
		Count = 0;
		
		// If there is no InventoryController, no events are subscribed and no count is computed;
		// OnDisable makes the same check before unsubscribing.
		if (GameController.Instance.InventoryController == null)
		{
			Debug.LogWarning("Could not subscribe to event in InventoryController from CrystalNotificationPanel", this);
			return;
		}

		GameController.Instance.Game.ServerEvents.UserInfoReceived += UpdateNotifications;
		GameController.Instance.InventoryController.InventoryUpdatedAction += UpdateNotificationsInventory;

		RefreshNotification();
	}

	private void OnDisable()
	{
		if (GameController.Instance.InventoryController == null)
		{
			Debug.LogWarning("Could not unsubscribe to event in InventoryController from CrystalNotificationPanel", this);
			return;
		}

		GameController.Instance.Game.ServerEvents.UserInfoReceived -= UpdateNotifications;
		GameController.Instance.InventoryController.InventoryUpdatedAction -= UpdateNotificationsInventory;
		// Cancels any pending delayed refresh, so it cannot fire while the panel is inactive.
		CancelInvoke();
	}

	private void UpdateNotificationsInventory()
	{
		DoUpdateNotifications();
	}

	private void UpdateNotifications(SerializableUser userData)
	{
		DoUpdateNotifications();
	}
	
	private void DoUpdateNotifications()
	{
		SerializableUser userInfo = GameController.Instance.UserInformation;
		if (userInfo == null)
		{
			return;
		}
		
		// Earlier scheduled refreshes are cancelled first, so only the one for the soonest
		// completion remains.
		CancelInvoke();
		
		bool isTimerNeeded = false;
		// float.MaxValue starts the minimum search; Mathf.Min replaces it with the first remaining
		// time found.
		float timeRemaining = float.MaxValue;
		
		InventoryController inventoryController = GameController.Instance.InventoryController;
		int crystalCount = inventoryController.GetInventoryCountForItemType(InventoryItemType.Crystal);

		int unlockedShardCount  = 0;
		int completeSummonCount = 0;
		for(int i = 0; i < userInfo.CrystalSummons.Count; i++)
		{
			SerializableCrystalSummon summon = userInfo.CrystalSummons[i];
			// An ItemId of 0 marks an empty summon slot.
			if(summon.ItemId == 0)
			{
				// An empty slot counts only while owned crystals remain and its index is below the
				// unlocked slot count. With 3 crystals, 2 unlocked slots and 4 empty slots, only
				// indices 0 and 1 count, which gives 2.
				if(unlockedShardCount < crystalCount &&
				   i < userInfo.SummonSlotsUnlocked)
				{
					unlockedShardCount++;
				}
			}
			else
			{
				// A summon whose completion time is at or before now counts as complete.
				if(System.DateTime.Compare(summon.CompletionTimeStamp, System.DateTime.UtcNow) <= 0)
				{
					completeSummonCount++;
				}
				else
				{
					float timeLeft = (float)(summon.CompletionTimeStamp - System.DateTime.UtcNow).TotalSeconds;
					// With 90 and 30 seconds left on two summons, timeRemaining ends at 30.
					timeRemaining = Mathf.Min(timeLeft, timeRemaining);
					isTimerNeeded = true;
				}
			}
		}

		Count = unlockedShardCount + completeSummonCount;
		
		if(isTimerNeeded)
		{
			// The delayed call runs DoUpdateNotifications again, which recounts and, if needed,
			// schedules the next refresh.
			Invoke("RefreshNotification", timeRemaining);
		}
	}
	
	public override void RefreshNotification()
	{
		DoUpdateNotifications();
	}
}
