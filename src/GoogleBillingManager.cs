/*
 * Registers the in-app products with AndroidInAppPurchaseManager and handles its purchase and
 * consume events. init subscribes once and loads the store; when billing setup succeeds the
 * product details are fetched, and when they arrive the manager counts as initialised and every
 * owned purchase is applied again. Consumable packs are consumed after purchase, and their crystal
 * reward is granted only when the consume succeeds; the remove-ads product stores Ads = 1 in
 * PlayerPrefs.
 */
using UnityEngine;

public class GoogleBillingManager : MonoBehaviour {

	public const string PURCHAS_REMOVE_ADS = "pay_0";
	
	public const string PURCHAS_1 = "pay_600";
	public const string PURCHAS_2 = "pay_1500";
	public const string PURCHAS_3 = "pay_3500";
	public const string PURCHAS_5 = "pay_9000";
	
	public const string PURCHAS_TEST = "android.test.purchased";

	private static bool _isInited = false;
	
	/// <summary>
	/// Guards init so that repeated calls do not register products or handlers twice.
	/// </summary>
	static bool ListnersAdded = false;
	
	public static void init()
	{
		if(ListnersAdded) 
		{
			return;
		}
		
		AndroidInAppPurchaseManager.Instance.AddProduct (PURCHAS_REMOVE_ADS);
		AndroidInAppPurchaseManager.Instance.AddProduct (PURCHAS_1);
		AndroidInAppPurchaseManager.Instance.AddProduct (PURCHAS_2);
		AndroidInAppPurchaseManager.Instance.AddProduct (PURCHAS_3);
		AndroidInAppPurchaseManager.Instance.AddProduct (PURCHAS_5);
		
		
		
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		
		AndroidInAppPurchaseManager.Instance.LoadStore ();
		
		ListnersAdded = true;
	}
	
	public static void purchase (string SKU) {
		AndroidInAppPurchaseManager.Instance.Purchase (SKU);
	}

	public static void consume (string SKU) {
		AndroidInAppPurchaseManager.Instance.Consume(SKU);
	}

	
	public static bool isInited
	{
		get {return _isInited;}
	}
	
	
	
	
	/// <summary>
	/// Successful purchases of the four packs and of PURCHAS_TEST are consumed at once so they can
	/// be bought again. Remove-ads is not consumed and only sets the flag.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
		
		if(	purchase.SKU == PURCHAS_TEST)
		{
			consume(PURCHAS_TEST);
		}
		else if(purchase.SKU == PURCHAS_1) {
            consume (PURCHAS_1);
		} else if(purchase.SKU == PURCHAS_2) {
            consume (PURCHAS_2);
		} else if(purchase.SKU == PURCHAS_3) {
            consume (PURCHAS_3);
		} else if(purchase.SKU == PURCHAS_5) {
            consume (PURCHAS_5);
		}
        else if (purchase.SKU == PURCHAS_REMOVE_ADS)
        {
            PlayerPrefs.SetInt("Ads", 1);
        }
	}
	//the items are consumed, and only here you should give reward to the customer. 
	
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
		// PURCHAS_TEST and remove-ads give nothing here; only the four packs reach the store's
		// reward call.
		if(purchase.SKU == PURCHAS_1) {
            GUIManager.GetInstance().gui_store.BuyCristalsRecive(PURCHAS_1);
        } else if(purchase.SKU == PURCHAS_2) {
            GUIManager.GetInstance().gui_store.BuyCristalsRecive(PURCHAS_2);
        } else if(purchase.SKU == PURCHAS_3) {
            GUIManager.GetInstance().gui_store.BuyCristalsRecive(PURCHAS_3);
        } else if(purchase.SKU == PURCHAS_5) {
            GUIManager.GetInstance().gui_store.BuyCristalsRecive(PURCHAS_5);
		}
	}

    private static void OnProductPurchased(BillingResult result) 
	{
		if(result.isSuccess) {
			//the purchase was successful, we sholud consume this item in order to make it avaliable for the 
			//next purchase.
			
			OnProcessingPurchasedProduct(result.purchase);
		}
	}

    private static void OnProductConsumed(BillingResult result) {
		if(result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
		}
	}

    private static void OnBillingConnected(BillingResult result) 
	{
		// Unsubscribes first so that setup completion is handled only once.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		if(result.isSuccess) {
			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails ();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		}
	}

    private static void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		
		if(result.isSuccess) {
			_isInited = true;
			
			// Owned purchases are applied again: packs still owned are consumed now, which leads
			// to their reward, and remove-ads is restored.
			foreach (GooglePurchaseTemplate purchas in AndroidInAppPurchaseManager.Instance.Inventory.Purchases)
            {
                SKUApplay(purchas.SKU);
            }
			
		}
	}
	
	
	/// <summary>
	/// Same mapping as OnProcessingPurchasedProduct, applied to a SKU taken from the inventory.
	/// </summary>
	private static void SKUApplay(string _SKU)
	{
		if(_SKU == PURCHAS_TEST)
		{
			consume(PURCHAS_TEST);
		}
		else if(_SKU == PURCHAS_1) {
            consume (PURCHAS_1);
		} else if(_SKU == PURCHAS_2) {
            consume (PURCHAS_2);
		} else if(_SKU == PURCHAS_3) {
            consume (PURCHAS_3);
		} else if(_SKU == PURCHAS_5) {
            consume (PURCHAS_5);
		}
        else if (_SKU == PURCHAS_REMOVE_ADS)
        {
            PlayerPrefs.SetInt("Ads", 1);
        }
	}
}
