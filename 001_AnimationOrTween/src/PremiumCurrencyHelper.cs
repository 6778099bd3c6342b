using System;
using Photon.MmoDemo.Client;

/// <summary>
/// The player's premium currency balance as the server last reported it. GetCurrentBalance asks
/// the server; every balance that arrives (the answer, or one reported with a store purchase)
/// updates CurrentBalance and raises BalanceUpdated.
/// </summary>
public sealed class PremiumCurrencyHelper
{
    public PremiumCurrencyHelper(Game game)
    {
        game.ServerEvents.PremiumCurrencyBalanceReceived += this.OnBalanceReceived;
    }

    public event Action<long> BalanceUpdated;

    /// <summary>
    /// 0 until the server first reports a balance.
    /// </summary>
    public long CurrentBalance { get; private set; }

    /// <summary>
    /// Asks the server for the balance; the answer comes through BalanceUpdated.
    /// </summary>
    public void GetCurrentBalance()
    {
        Operations.GetPremiumCurrencyBalance();
    }

    private void OnBalanceReceived(long balance)
    {
        this.CurrentBalance = balance;

        Action<long> handler = this.BalanceUpdated;
        if (handler != null)
        {
            handler(balance);
        }
    }
}
