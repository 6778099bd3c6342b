// Stand-in for the Prime31 Google in-app billing plugin (billing is not rebuilt): the service binds,
// but nothing is ever paid; a purchase succeeds only through the test hook
// GoogleIABManager.SimulatePurchaseSucceeded.
using System;
using System.Collections.Generic;

/// <summary>A purchase as the store reports it.</summary>
public class GooglePurchase
{
    public string productId;
    public string purchaseToken;
    public string originalJson;
    public string signature;
}

/// <summary>A product as the store lists it.</summary>
public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

/// <summary>Billing calls. Owned purchases are only those made through the test hook.</summary>
public static class GoogleIAB
{
    internal static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

    /// <summary>Raises billingSupportedEvent.</summary>
    public static void init(string publicKey)
    {
        GoogleIABManager.RaiseBillingSupported();
    }

    public static void unbindService()
    {
    }

    /// <summary>
    /// Answers the owned, unconsumed purchases and a listing of each product asked for (with no store price:
    /// there is no store to price it).
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(owned), new List<GoogleSkuInfo>(Array.ConvertAll(skus, sku => new GoogleSkuInfo { productId = sku, price = string.Empty })));
    }

    /// <summary>Not paid: raises purchaseFailedEvent.</summary>
    public static void purchaseProduct(string sku, string developerPayload)
    {
        GoogleIABManager.RaisePurchaseFailed("Purchase not completed: " + sku);
    }

    /// <summary>Consumes an owned purchase (consumePurchaseSucceededEvent), else consumePurchaseFailedEvent.</summary>
    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.RaiseConsumeFailed("Product not owned: " + sku);
            return;
        }
        owned.Remove(purchase);
        GoogleIABManager.RaiseConsumeSucceeded(purchase);
    }
}

/// <summary>The plugin's events. Raised synchronously from the GoogleIAB calls.</summary>
public static class GoogleIABManager
{
#pragma warning disable 0067
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string> billingNotSupportedEvent;
#pragma warning restore 0067
    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    /// <summary>
    /// Test hook: the only way a purchase succeeds. Records the purchase as owned (so consumeProduct
    /// and queryInventory see it) and raises purchaseSucceededEvent.
    /// </summary>
    public static void SimulatePurchaseSucceeded(GooglePurchase purchase)
    {
        GoogleIAB.owned.Add(purchase);
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(purchase);
        }
    }

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, skus);
        }
    }

    internal static void RaisePurchaseFailed(string error)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error);
        }
    }

    internal static void RaiseConsumeSucceeded(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
        {
            consumePurchaseSucceededEvent(purchase);
        }
    }

    internal static void RaiseConsumeFailed(string error)
    {
        if (consumePurchaseFailedEvent != null)
        {
            consumePurchaseFailedEvent(error);
        }
    }
}
