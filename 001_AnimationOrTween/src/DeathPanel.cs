/*
 * Runs the death screen with a revive option paid in premium currency, a return-to-town option and
 * a countdown. Restart pauses the countdown and disables the buttons. With too little currency it
 * offers the bank; otherwise it subscribes to the purchase manager and sends a purchase request.
 * Success re-enters the dungeon, while failure shows an error and resumes the panel. A revive
 * event pops the panel if it is on top, and completing the world goals deactivates it. Purchase
 * handlers are removed in both callbacks and in OnDisable.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class DeathPanel : NGPanel
{
	#region Inspector
	[SerializeField] private UILabel reviveCostLabel;
	[SerializeField] private CountDownTicker countDownTicker;
	#endregion
	
	#region Private
	/// <summary>
	/// Set in OnEnable from the revive pack definition and used to check the balance on restart.
	/// </summary>
	private int reviveCost;
	#endregion

	#region Event Handlers

	public void OnRestartButtonPressed()
	{
		PauseCountDown(true);
		EnableButtons(false);

		// With a cost of 10 and a balance of 9 the check fails and the buy-more prompt is shown
		// instead of a purchase.
		bool hasRubies = GameController.Instance.PremiumCurrencyHelper.CurrentBalance >= reviveCost;

		if(!hasRubies)
		{
			// Yes opens the bank and No resumes the panel; the back button acts as the second
			// button, No.
			GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_NOT_ENOUGH_RUBIES"), 
															 PriroRex.String("UI_ASK_BUY_MORE_RUBIES"), 
															 PriroRex.String("UI_YES"), BuyMoreRubies, 
															 PriroRex.String("UI_NO"), RestartDeathPanel, 
															 MessageBox.BackButtonEnum.ButtonTwo);
			return;
		}

		PurchaseRevival();
	}

	public void BeginCountDown()
	{
		if(countDownTicker != null)
		{
			// OnQuitButtonPressed is the callback handed to the ticker, which leads to
			// ReturnToTown.
			countDownTicker.Play(OnQuitButtonPressed);
		}
	}
	
	private void StopCountDown()
	{
		if(countDownTicker != null)
		{
			countDownTicker.Stop();
		}
	}

	private void PauseCountDown(bool pause)
	{
		if(countDownTicker != null)
		{
			countDownTicker.Pause = pause;
		}
	}

	private void EnableButtons(bool enable)
	{
		// Every button under the panel is switched, including quit, so no second action can start
		// during a purchase.
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			button.isEnabled = enable;
		}
	}

	private void ReEnterDungeon()
	{
		// The countdown is stopped first so it cannot trigger a quit after re-entry.
		StopCountDown();
		Operations.ReEnterDungeon();
	}

	public void OnQuitButtonPressed()
	{
		ReturnToTown();
	}

	public void ReturnToTown()
	{
		// The countdown is stopped before the recording stop, the exit request, the menu pop and
		// the analytics quit event.
		StopCountDown();
		GameController.Instance.StopRecording();
		Operations.ExitDungeon();
		GameController.Instance.UIManager.PopMenu();
		AnalyticsListener.OnDungeonQuit(GameController.Instance, DungeonQuitLocation.Panel);
	}
	#endregion

	#region MonoBehaviour Overrides
	private void OnEnable()
	{
		GameController.Instance.Listener.PlayerRevived += OnPlayerRevived;
		GameController.Instance.Game.ServerEvents.WorldGoalsCompleted += OnWorldGoalsComplete;
		PremiumPackDefinition def = PremiumPackDefinitionController.Instance.FindById((int)ConfigurablePremiumPackDefinitionId.RevivePlayer);

		if(def == null)
		{
			Debug.LogError("couldn't find premium pack def for the revive player package -- unsure what to do?", this);
			// When no definition is found, an error is logged and a cost of 10 is used.
			reviveCost = 10;
		}
		else
		{
			reviveCost = def.PremiumCurrencyCost;
		}
		reviveCostLabel.text = PriroRex.String("UI_REVIVE", PriroRex.Number(reviveCost));
		EnableButtons(true);
	}

	private void OnDisable()
	{
		GameController.Instance.Listener.PlayerRevived -= OnPlayerRevived;
		GameController.Instance.Game.ServerEvents.WorldGoalsCompleted -= OnWorldGoalsComplete;	
		// Purchase handlers are also removed here, which covers the panel being disabled while a
		// purchase is pending.
		PremiumPurchaseManager.Instance.PurchasePackSuccess -= OnPurchaseSuccess;
		PremiumPurchaseManager.Instance.PurchasePackFailure -= OnPurchaseFailure;
	}
	#endregion

	#region Private

	private void OnWorldGoalsComplete(WorldGoalsCompleteData data)
	{
		gameObject.SetActive(false);
	}

	private void OnPlayerRevived()
	{
		// The menu stack is popped only when this panel is the top menu, so another menu is never
		// removed by mistake.
		if(this == GameController.Instance.UIManager.PeekMenu())
		{
			GameController.Instance.UIManager.PopMenu();
		}
	}
	#endregion

	#region PremiumPurchaseManagerCallbacks

	private void PurchaseRevival()
	{
		PremiumPurchaseManager ppManager = PremiumPurchaseManager.Instance;
		// The handlers are added just before the request and removed by whichever callback fires
		// first.
		ppManager.PurchasePackSuccess += OnPurchaseSuccess;
		ppManager.PurchasePackFailure += OnPurchaseFailure;
		
		Operations.InitiatePremiumPackPurchase((int)ConfigurablePremiumPackDefinitionId.RevivePlayer);
	}

	private void OnPurchaseSuccess()
	{
		PremiumPurchaseManager.Instance.PurchasePackSuccess -= OnPurchaseSuccess;
		PremiumPurchaseManager.Instance.PurchasePackFailure -= OnPurchaseFailure;

		ReEnterDungeon();
	}

	private void OnPurchaseFailure(ReturnCode returnCode)
	{
		PremiumPurchaseManager.Instance.PurchasePackSuccess -= OnPurchaseSuccess;
		PremiumPurchaseManager.Instance.PurchasePackFailure -= OnPurchaseFailure;
		// After the player confirms the error box, RestartDeathPanel turns the buttons back on and
		// resumes the countdown.
		GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN"), PriroRex.String("UI_OK"), RestartDeathPanel);
	}

	private void RestartDeathPanel()
	{
		EnableButtons(true);
		PauseCountDown(false);
	}

	private void BuyMoreRubies()
	{
		BankPanel panel = GameController.Instance.UIManager.PushMenu<BankPanel>(true);
		panel.LogAnalytics(this, BankPanel.Source.Panel);		
		// The bank is told to return to this panel when it closes.
		panel.PopupToReturnTo = this;
	}
	#endregion
}
