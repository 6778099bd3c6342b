/*
 * Drives in-app purchases through the GoogleIAB plugin and a game server. It fetches the list of
 * offered products from the server and prices them either through the store or locally. Each
 * purchase then goes through store purchase, server verification and store consumption before
 * OnPurchaseProductSuccess is raised. Store and server callbacks arrive as events wired in the
 * constructor, so every step after a request is driven by a handler rather than a return value.
 * Store purchases wait in pendingTransactions until AutoVerifyTransactions is true or
 * ContinuePendingTransactions is called. Transactions sent for verification are tracked by id in
 * pendingVerifyingTransactions, so the server's answer can be matched back to its definition.
 */
using System;
using System.Collections.Generic;

using Photon.MmoDemo.Common;
using UnityEngine;

using Client = Photon.MmoDemo.Client;

public class IAPManager {
    //false for release builds (default), true for sandbox, to test IAPs against Apple's sandbox
    private const bool IsSandbox = false;
    /// <summary>
    /// Starts false, so store purchases are queued rather than verified until a caller opts in.
    /// </summary>
    private bool _autoVerifyTransactions = false;
    public bool AutoVerifyTransactions {
        get {
            return _autoVerifyTransactions;
        }
        set {
            _autoVerifyTransactions = value;
            // Turning it on flushes any queued purchases at once; turning it off leaves the queue
            // alone. The constructor's assignment of false cannot reach a null list, because field
            // initializers have already created pendingTransactions.
            if (_autoVerifyTransactions && pendingTransactions.Count > 0) {
                ContinuePendingTransactions();
            }
        }
    }

    /// <summary>
    /// Product list handed to listeners, ordered by Price ascending. An empty list doubles as "not
    /// cached", which makes GetIAPDefintions ask the server again.
    /// </summary>
    private List<IAPDefinition> currIapDefinitions = new List<IAPDefinition>();
    /// <summary>
    /// Maps a store purchase token to the definition sent for verification. A null value marks a
    /// purchase with no known definition, which the verify-success handler turns into a failure.
    /// </summary>
    private Dictionary<string, IAPDefinition> pendingVerifyingTransactions = new Dictionary<string, IAPDefinition>();
    /// <summary>
    /// Store purchases awaiting verification, each counted as quantity 1.
    /// </summary>
    private List<PendingTransaction> pendingTransactions = new List<PendingTransaction>();
	
	private string cachedUserName = string.Empty;

	/// <summary>
	/// Set only by the billing supported and not-supported handlers; it gates CanMakePayments,
	/// purchasing and consuming.
	/// </summary>
	private bool goggleIABIsSupported = false;
	/// <summary>
	/// Cleared when GoogleIAB.init throws. The destructor then skips unbinding, and the Android
	/// list path falls back to local pricing.
	/// </summary>
	private bool googlePlayAvailable = true; //for Amazon platform w/handling code
	
    public event Action<List<IAPDefinition>> OnGetIAPDefintionsSuccess;
    public event Action OnGetIAPDefintionsFailure;

    public event Action<IAPDefinition> OnPurchaseProductSuccess;
    public event Action OnPurchaseProductFailure;

	public static IAPManager Instance { get; private set; }

	/// <summary>
	/// The constructor never assigns Instance, so only an object created here is reachable through
	/// it; a second call replaces Instance.
	/// </summary>
	public static IAPManager Instantiate() {
		Instance = new IAPManager();
		return Instance;
	}
	
	/// <summary>
	/// Reads GameController.Instance.Game, so the game and its ServerEvents must exist before
	/// construction.
	/// </summary>
	public IAPManager() {
        AutoVerifyTransactions = false;   //default to requiring manual calling to be callable.
		
		//GoogleIAB Specific code
		GoogleIABManager.billingSupportedEvent += HandleBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += HandleBillingNotSupported;
		GoogleIABManager.consumePurchaseSucceededEvent += HandleConsumePurchaseSuccess;
		GoogleIABManager.consumePurchaseFailedEvent += HandleConsumePurchaseFailure;
		
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += HandlePurchaseCompleteAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent += HandlePurchaseSuccess;
		GoogleIABManager.purchaseFailedEvent += HandlePurchaseFailure;

		GoogleIABManager.queryInventorySucceededEvent += HandleQueryInventorySuccess;
		GoogleIABManager.queryInventoryFailedEvent += HandleQueryInventoryFailed;
		
		// If init throws, billing is marked unsupported right away and the exception is only
		// logged, so construction still finishes.
		try {
			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		} catch (Exception e) {
			Debug.LogWarning(e);
			googlePlayAvailable = false;
			HandleBillingNotSupported("Amazon Device");
		}

		GameController.Instance.Game.ServerEvents.GetIAPList += HandleGetIAPList;
		GameController.Instance.Game.ServerEvents.GetIAPListFailure += HandleGetIAPListFailure;
		GameController.Instance.Game.ServerEvents.VerifyIAPPurchaseSuccess += HandleVerifyIAPPurchaseSuccess;
		GameController.Instance.Game.ServerEvents.VerifyIAPPurchaseFailure += HandleVerifyIAPPurchaseFailure;
		GameController.Instance.Game.ServerEvents.UserInfoReceived +=HandleUserInfoReceived;
	}
	
	~IAPManager() {
		if (googlePlayAvailable) {
			GoogleIAB.unbindService();
		}
	}

	public bool CanMakePayments() {
		return goggleIABIsSupported;
	}
	
	public void SetApplicationUsername(string username) {
		cachedUserName = username;
	}
	
	//one could only get the definitions if they have logged in as a valid user
	//so you don't need to worry about caching a null username
	//we cache the definitions because the definitions may change over time and
	//we don't want to be boxed into a particular state during a session
	public bool HasIAPDefinitionsCached() {
		return currIapDefinitions.Count != 0;
	}

    public void ClearIAPDefinitionsCache() {
		currIapDefinitions.Clear();
	}
	
	/// <summary>
	/// With a cached list, the answer is raised synchronously through OnGetIAPDefintionsSuccess.
	/// Otherwise it comes later via HandleGetIAPList or HandleGetIAPListFailure.
	/// </summary>
	public void GetIAPDefintions() {
		if (currIapDefinitions.Count == 0) {
			Client.Operations.GetIAPList();
        } else {
            GetIAPDefinitionsSuccess(currIapDefinitions);
		}
	}

	private void GetIAPDefinitionsSuccess(List<IAPDefinition> list) {
        if (OnGetIAPDefintionsSuccess != null) {
            OnGetIAPDefintionsSuccess(list);
        }
	}

	private void GetIAPDefinitionsFailure(string reason) {
        Debug.LogError("GetIAPDefinitionsFailure: " + reason);
		Analytics.LogEvent(AnalyticsEvents.IAPGetDefinitionsFailure, new string[] { "reason", reason, "platform", Application.platform.ToString() });

        if (OnGetIAPDefintionsFailure != null) {
            OnGetIAPDefintionsFailure();
        }
    }

    public void ContinuePendingTransactions() {
        // Each queued purchase is matched back to its definition by store product id and sent for
        // verification. Entries with no match are logged and skipped, and the Clear below removes
        // them as well.
        foreach (var transaction in pendingTransactions) {
			
			var d = IAPDefinitionController.Instance.FindByProductId(transaction.productIdentifier);
			if (d == null) {
				Debug.LogError("IAPDefinition could not be found. Product Identifier: " + transaction.productIdentifier);
				continue;
			}
			
			VerifyProductTransaction(
                d,
                transaction.quantity,
                transaction.transactionIdentifier,
                transaction.base64EncodedTransactionReceipt,
                transaction.signature);
		}
		
        pendingTransactions.Clear();
    }

	/// <summary>
	/// The quantity is only logged. The store request names the product's GoogleProductId and
	/// passes the cached user name, and the outcome arrives in HandlePurchaseSuccess or
	/// HandlePurchaseFailure.
	/// </summary>
	public void PurchaseProduct(IAPDefinition def, int quanity) {
        Debug.Log("PurchaseProduct: " + def.Name);
		Analytics.LogEvent(AnalyticsEvents.IAPPurchasingProduct, new string[] { "name", def.Name, "productId", def.Id.ToString(), "quanity", quanity.ToString(), "platform", Application.platform.ToString() });
		
		if (goggleIABIsSupported) {
			GoogleIAB.purchaseProduct(def.GoogleProductId, cachedUserName);
		} else {
			Debug.LogError("Google IAP is currently not supported!");
		}
	}

    private void VerifyProductTransaction(IAPDefinition def, int quantity, string transactionIdentifier, string base64EncodedTransactionReceipt, string signature = "") {
        Debug.Log("VerifyProductTransaction: " + def.Name);
        Analytics.LogEvent(AnalyticsEvents.IAPVerifyingProductTransaction, new string[] { "name", def.Name, "productId", def.Id.ToString(), "platform", Application.platform.ToString() });

		//only add a pending transaction if there is no pending transaction with the same transaction ID
		if (!pendingVerifyingTransactions.ContainsKey(transactionIdentifier)) {
			pendingVerifyingTransactions.Add(transactionIdentifier, def);
		}

        // The verify handlers look the entry up again by the transaction id they receive.
        Client.Operations.VerifyIAPPurchase(
            def.Id,
            quantity,
            transactionIdentifier,
            base64EncodedTransactionReceipt,
            IsSandbox,
			signature);
    }

	/// <summary>
	/// Used when the store reports a purchase whose product id has no local definition. The server
	/// is still asked to verify it, with definition id 0 and sandbox off.
	/// </summary>
	private void PurchaseProductFatalError(string reason, string productIdentifier, int quantity, string transactionIdentifier, string base64EncodedTransactionReceipt) {
        Debug.LogError("PurchaseProductFatalError: " + productIdentifier);
		Analytics.LogEvent(AnalyticsEvents.IAPPurchaseFatalError, new string[] { "reason", reason, "productId", productIdentifier });
		
		//only add a pending transaction if there is no pending transaction with the same transaction ID
		if (!pendingVerifyingTransactions.ContainsKey(transactionIdentifier)) {
			// A null value makes a later verify-success end in ValidateIAPFailure instead of a
			// consume.
			pendingVerifyingTransactions.Add(transactionIdentifier, null);
		}
		
		//force a verify for this even though we don't have a matching IAPDefinition on server as well
		Client.Operations.VerifyIAPPurchase(0, quantity, transactionIdentifier, base64EncodedTransactionReceipt, false, string.Empty);
	}
	
	private void PurchaseProductSuccess(IAPDefinition def, int quanity) {
		Analytics.LogEvent(AnalyticsEvents.IAPPurchaseSuccess, new string[] { "name", def.Name, "productId", def.Id.ToString(), "quanity", quanity.ToString(), "platform", Application.platform.ToString() });

		if (OnPurchaseProductSuccess != null) {
			OnPurchaseProductSuccess(def);
		}
	}

	private void PurchaseProductCancelled(string reason) {
        Debug.LogError("PurchaseProductCancelled: " + reason);
		Analytics.LogEvent(AnalyticsEvents.IAPPurchaseCancelled, new string[] { "reason", reason, "platform", Application.platform.ToString() });

		if (OnPurchaseProductFailure != null) {
			OnPurchaseProductFailure();
		}
	}

    private void PurchaseProductFailed(string reason) {
        Debug.LogError("PurchaseProductFailed: " + reason);
        Analytics.LogEvent(AnalyticsEvents.IAPPurchaseFailure, new string[] { "reason", reason, "platform", Application.platform.ToString() });

        if (OnPurchaseProductFailure != null) {
            OnPurchaseProductFailure();
        }
    }

    /// <summary>
    /// Only logs; consumption and the success event follow in HandleVerifyIAPPurchaseSuccess.
    /// </summary>
    private void ValidateIAPSuccess(IAPDefinition def)
    {
        Debug.Log("ValidateIAPSuccess: " + def.Name);
        Analytics.LogEvent(AnalyticsEvents.IAPVerifyingProductTransactionSuccess, new string[] { "name", def.Name, "productId", def.Id.ToString(), "platform", Application.platform.ToString() });
    }

    /// <summary>
    /// Reports through OnPurchaseProductFailure, the same event used for store failures.
    /// </summary>
    private void ValidateIAPFailure(string reason)
    {
        Debug.LogError("PurchaseProductFailed: " + reason);
        Analytics.LogEvent(AnalyticsEvents.IAPVerifyingProductTransactionFailure, new string[] { "reason", reason, "platform", Application.platform.ToString() });

        if (OnPurchaseProductFailure != null) {
            OnPurchaseProductFailure();
        }
    }

	//server events

	private void HandleUserInfoReceived(SerializableUser userInfo) {
		SetApplicationUsername(userInfo.UserID);
	}

	private void HandleGetIAPListFailure(ReturnCode code) {
		GetIAPDefinitionsFailure("Services Down");
	}

	private void HandleGetIAPList(List<int> iapIdList) {
		if (iapIdList == null) { //how is this possible when the success event triggers but whatevs
			GetIAPDefinitionsFailure("Null IAP List");
			return;
		}

		// goggleIABIsSupported stays false until the billing-supported event has arrived. A list
		// that comes back earlier is therefore reported as "Not Supported".
		if (!CanMakePayments()) {
			GetIAPDefinitionsFailure("Not Supported");
			return;
		}
	
		// Android goes through the store inventory; platforms other than Android and iPhone price
		// definitions locally.
		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer: //just reserving this function for future code
			HandleGetIAPListForApple(iapIdList);
			break;
		case RuntimePlatform.Android:
			HandleGetIAPListForGoogle(iapIdList);
			break;
		default:
	        HandleGetIAPListForDefault(iapIdList);
	        break;
	    }
    }
    
    /// <summary>
    /// Rebuilds the cache from server ids, skipping ids with no local definition, and sets each
    /// display price from the definition's own Price.
    /// </summary>
    private void HandleGetIAPListForDefault(List<int> iapIdList) {
		currIapDefinitions.Clear();

		foreach (var id in iapIdList) {
			var i = IAPDefinitionController.Instance.FindById(id);
			if (i == null) {
				Debug.LogError("IAPDefinition could not be found. ID: "  +id);
				continue;
			}

			i.FormattedPrice = PriroRex.Currency(i.Price);
			currIapDefinitions.Add(i);
        }

        // Orders by numeric Price, not by the formatted text: prices 4.99, 0.99 and 1.99 end up as
        // 0.99, 1.99, 4.99.
        currIapDefinitions.Sort((a, b) =>  { return a.Price.CompareTo(b.Price); } );
		
		GetIAPDefinitionsSuccess(currIapDefinitions);
	}
	
	private void HandleGetIAPListForApple(List<int> iapIdList) {
	}

	//Google == Android
	private void HandleGetIAPListForGoogle(List<int> iapIdList) {
		//Amazon
		if (!googlePlayAvailable) {
			HandleGetIAPListForDefault(iapIdList);
			return;
		}

		List<string> ids = new List<string>();

		foreach (var id in iapIdList) {
			var d = IAPDefinitionController.Instance.FindById(id);
			if (d == null) {
				Debug.LogError("IAPDefinition could not be found. ID: "  +id);
				continue;
			}
		
			ids.Add(d.GoogleProductId);
		}

		// With no known product ids the store isn't queried. Listeners get the current list as it
		// stands, without it being cleared.
		if (ids.Count == 0) {
			if (OnGetIAPDefintionsSuccess != null) {
				OnGetIAPDefintionsSuccess(currIapDefinitions);
			}
			return;
		}
		
		// The answer arrives in HandleQueryInventorySuccess or HandleQueryInventoryFailed.
		GoogleIAB.queryInventory(ids.ToArray());
    }

    private void HandleVerifyIAPPurchaseSuccess(string transactionId) {
		IAPDefinition d = null;
		//pull it in case this verify doesn't have a working IAPDefintion
        if (pendingVerifyingTransactions.TryGetValue(transactionId, out d)) {			
	        pendingVerifyingTransactions.Remove(transactionId);
		} else {
	        Debug.LogError("Pending Transactions did not contain transaction " + transactionId);
		}

        // d stays null both when the id was never tracked and when it was tracked with a null
        // definition. In either case the purchase is reported as failed instead of consumed.
        if (d == null) {
            Debug.LogError("HandleVerifyIAPPurchaseSuccess: Failed, transactionId " + transactionId + " def is null");
			ValidateIAPFailure("IAPDefinition is null");
            return;
        }

        ValidateIAPSuccess(d);
		
		// Consuming is the last step, and its success handler raises OnPurchaseProductSuccess. No
		// success event fires if billing is unsupported at this point.
		if (goggleIABIsSupported) {
			GoogleIAB.consumeProduct(d.GoogleProductId);
		} else {
			Debug.LogError("Google IAP is currently not supported!");
		}
	}

	private void HandleVerifyIAPPurchaseFailure(string transactionId, string reason) {
		IAPDefinition d = null;
		//just remove in case this purchase didn't have a working def
		if (pendingVerifyingTransactions.TryGetValue(transactionId, out d)) {
	        pendingVerifyingTransactions.Remove(transactionId);
		} else {
	        Debug.LogError("Pending Transactions did not contain transaction " + transactionId);		
		}

		ValidateIAPFailure("Verification failed");
	}
	
	//Google specific code
	private void HandleBillingSupported() {
		goggleIABIsSupported = true;
	}

	private void HandleBillingNotSupported(string error) {
        Debug.LogError("HandleBillingNotSupported: " + error);
		goggleIABIsSupported = false;
	}

    /// <summary>
    /// Replaces the cache only when skuList is non-null, keeping the store's own formatted price
    /// string while sorting by the definition's Price. A null skuList leaves the previous list in
    /// place.
    /// </summary>
    private void HandleQueryInventorySuccess(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuList) {
		if (skuList != null) {
	        currIapDefinitions.Clear();
	
			foreach (var s in skuList) {
				if (s == null) {
					continue;
				}
				
				var i = IAPDefinitionController.Instance.FindByProductId(s.productId);
				if (i == null) {
					Debug.LogError("IAPDefinition could not be found. 'GoogleSku: "  +s.productId);
					continue;
				}
				
				i.FormattedPrice = s.price;
				currIapDefinitions.Add(i);
	        }
	
	        currIapDefinitions.Sort((a, b) =>  { return a.Price.CompareTo(b.Price); } );
		}
		
		// Owned purchases from the inventory are queued, so they go through verification and
		// consumption like fresh ones. A purchase token that is already queued is not added twice.
		if (purchaseList != null) {
			
			foreach (var p in purchaseList) {
				var purchase = p;
				if (purchase == null) {
					continue;
				}
				
				//only add pending purchases if they aren't already pending
				if (pendingTransactions.FindIndex(x=>x.transactionIdentifier.Equals(purchase.purchaseToken)) == -1) {
					pendingTransactions.Add(new PendingTransaction(purchase));
				}
			}
			
			if (AutoVerifyTransactions) {
				ContinuePendingTransactions();
			}
		}
		
		// Raised even when both lists are null, with whatever the cache then holds.
		if (OnGetIAPDefintionsSuccess != null) {
			OnGetIAPDefintionsSuccess(currIapDefinitions);
        }
    }
	
    private void HandleQueryInventoryFailed(string reason) {
        GetIAPDefinitionsFailure(reason);
    }

    private void HandlePurchaseCompleteAwaitingVerification(string purchaseData, string signature) {
    }

	/// <summary>
	/// Store purchases always count as quantity 1. With auto-verify off, the purchase just waits in
	/// pendingTransactions.
	/// </summary>
	private void HandlePurchaseSuccess(GooglePurchase purchase) {		
		if (AutoVerifyTransactions) {
			var d = IAPDefinitionController.Instance.FindByProductId(purchase.productId);
			if (d == null) {
				Debug.LogError("GoogleIAB Client has purchased something that we don't have a matching iap definition for. Product ID:" + purchase.productId);
				PurchaseProductFatalError("missing matching iap definition", purchase.productId, 1, purchase.purchaseToken, purchase.originalJson);
				return;
			}
		
			VerifyProductTransaction(d, 1, purchase.purchaseToken, purchase.originalJson, purchase.signature);
		} else {
			pendingTransactions.Add(new PendingTransaction(purchase));
		}
	}
	
	private void HandlePurchaseFailure(string reason) {
		PurchaseProductFailed(reason);
	}

	/// <summary>
	/// Runs after the server has verified the purchase and the store has consumed the product. An
	/// unknown product id ends here with no event.
	/// </summary>
	private void HandleConsumePurchaseSuccess(GooglePurchase purchase) {
		var d = IAPDefinitionController.Instance.FindByProductId(purchase.productId);
		if (d == null) {
			return;
		}

		PurchaseProductSuccess(d, 1);
	}
	
	private void HandleConsumePurchaseFailure(string reason) {
		PurchaseProductFailed(reason);
	}
	
	/// <summary>
	/// Snapshot of a store purchase kept until verification. The purchase token serves as the
	/// transaction id, and the original JSON is sent as the receipt.
	/// </summary>
	private class PendingTransaction {
		public string productIdentifier;
        public int quantity;
		public string transactionIdentifier;
		public string base64EncodedTransactionReceipt;
		public string signature;

        public PendingTransaction(GooglePurchase transaction) {
			productIdentifier = transaction.productId;
            quantity = 1;
			transactionIdentifier = transaction.purchaseToken;
			base64EncodedTransactionReceipt = transaction.originalJson;
			signature = transaction.signature;
        }
    }
}
