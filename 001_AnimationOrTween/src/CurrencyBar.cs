/*
 * Shows the player's gold and ruby balances on whichever of the two labels is assigned. Gold is
 * read from the user information on enable and on each user-info event. Rubies are updated through
 * the premium currency helper's balance event after a balance request. The buy button opens the
 * bank when payments are allowed and shows a message box otherwise.
 */
using UnityEngine;
using System;
using Photon.MmoDemo.Common;

public class CurrencyBar : MonoBehaviour
{
	[SerializeField] private UILabel rubyLabel;
	[SerializeField] private UILabel goldLabel;


	#region Properties

	/// <summary>
	/// A null label makes the component skip that currency's subscription and updates entirely.
	/// </summary>
	private bool HasGoldLabel { get { return goldLabel != null; } }
	private bool HasRubyLabel { get { return rubyLabel != null; } }

	#endregion

	#region LifeCycle
	private void OnEnable()
	{
		if (HasGoldLabel)
		{
			GameController.Instance.Game.ServerEvents.UserInfoReceived += HandleUserInfoReceived;
			goldLabel.text = PriroRex.Number(GameController.Instance.UserInformation.SoftCurrencyAmount);
		}
		if (HasRubyLabel)
		{
			PremiumCurrencyHelper currencyHelper = GameController.Instance.PremiumCurrencyHelper;
			// The handler is subscribed before the balance is requested, so the reply reaches
			// UpdateRubyBalance.
			currencyHelper.BalanceUpdated += UpdateRubyBalance;
			currencyHelper.GetCurrentBalance();
		}

	}

	private void OnDisable()
	{
		if (HasGoldLabel)
		{
			GameController.Instance.Game.ServerEvents.UserInfoReceived -= HandleUserInfoReceived;
		}
		if (HasRubyLabel)
		{
			GameController.Instance.PremiumCurrencyHelper.BalanceUpdated -= UpdateRubyBalance;
		}
	}
	#endregion

	public void UpdateRubyBalance(long balance)
	{
		rubyLabel.text = PriroRex.Number(balance);
	}

	public void HandleUserInfoReceived(SerializableUser userData)
	{
		goldLabel.text = PriroRex.Number(userData.SoftCurrencyAmount);
	}
	public void OnBuyRubies() 
	{
		if (IAPManager.Instance.CanMakePayments()) 
		{
			// The menu on top before the push is passed to LogAnalytics along with the
			// currency-bar source.
			NGPanel top = GameController.Instance.UIManager.PeekMenu();
			GameController.Instance.UIManager.PushMenu<BankPanel>(true).LogAnalytics(top, BankPanel.Source.CurrencyBar);
		}
		else
		{
			// When payments are not available, a warning is logged and a localized message box
			// with one OK button is shown.
			Debug.LogWarning("Payments is currently disabled either due to system or permissions.");
			GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_IAP_NOT_ALLOWED_TITLE"), PriroRex.String("UI_IAP_NOT_ALLOWED"), PriroRex.String("UI_OK"), null);
		}
	}
}
