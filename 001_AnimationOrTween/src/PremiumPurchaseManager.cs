using System;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

/// <summary>
/// Hands the server's answers to Operations.InitiatePremiumPackPurchase on to the panel that
/// bought the pack. Buyers subscribe before sending the purchase and unsubscribe on either answer.
/// A bought pack cost premium currency, so the balance is asked for again.
/// </summary>
public sealed class PremiumPurchaseManager
{
    private static PremiumPurchaseManager instance;

    private readonly Game game;

    private PremiumPurchaseManager(Game game)
    {
        this.game = game;
        game.ServerEvents.PremiumPackPurchaseSuccess += this.OnPurchaseSuccess;
        game.ServerEvents.PremiumPackPurchaseFailure += this.OnPurchaseFailure;
    }

    /// <summary>
    /// Made on first use for the GameController's Game, and made again if that Game was replaced.
    /// </summary>
    public static PremiumPurchaseManager Instance
    {
        get
        {
            Game currentGame = GameController.Instance.Game;
            if (instance == null || instance.game != currentGame)
            {
                instance = new PremiumPurchaseManager(currentGame);
            }

            return instance;
        }
    }

    public event Action PurchasePackSuccess;

    public event Action<ReturnCode> PurchasePackFailure;

    private void OnPurchaseSuccess()
    {
        GameController.Instance.PremiumCurrencyHelper.GetCurrentBalance();

        Action handler = this.PurchasePackSuccess;
        if (handler != null)
        {
            handler();
        }
    }

    private void OnPurchaseFailure(ReturnCode returnCode)
    {
        Action<ReturnCode> handler = this.PurchasePackFailure;
        if (handler != null)
        {
            handler(returnCode);
        }
    }
}
