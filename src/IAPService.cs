/*
 * Bridges the static AppstoreManager store events to a singleton. A shop screen passes its item
 * list to LoadProductList or LoadProductListForBundles, which records the list and the shop kind,
 * then starts a coroutine that requests localized prices and waits while a loading flag is set.
 * When the price JSON arrives, the callback clears that flag, builds one AppstoreItem per entry,
 * copies ID and productType from the recorded list, and files it in the gem or bundle dictionary
 * chosen by m_currentShop. Purchase results are checked against the same recorded list and
 * re-raised through static events. Because m_currentShop is shared, each price result is filed
 * under whichever shop kind was set last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityExtensions;
using System;

/// <summary>
/// Picks the flags and dictionary that incoming prices update; the price callback acts only on
/// ShopStateGems and ShopStateBundle.
/// </summary>
public enum ShopState
{
	ShopStateGems,
	ShopStateBundle,
	ShopStateIAP,
	ShopStateCount,
	NONE
};

/// <summary>
/// Store callbacks reach this singleton only while it is enabled, between OnEnable and OnDisable.
/// </summary>
public class IAPService : ObriTro.CSingleton<IAPService>
{
	// Check if unit is localized
	private bool m_localizedPriceLoaded = false;
	/// <summary>
	/// Set by the gem coroutine before it requests prices and cleared by either store callback; the
	/// coroutine yields every frame while it is true.
	/// </summary>
	private bool m_localizedPriceLoading = false;

	private bool m_localizedBundlePriceLoaded = false;
	private bool m_localizedBundlePriceLoading = false;

	/// <summary>
	/// Read at callback time, not at request time, to route the price JSON; set only by the two
	/// Load methods.
	/// </summary>
	private ShopState m_currentShop;

	public static event BELRENEXAction OnPurchaseDone;
	public static event BELRENEXAction OnPurchaseCancelled;
	public static event BELRENEXAction OnProductListLoadCompleted;
	public static event BELRENEXAction OnProductListLoadFailed;


	/// <summary>
	/// Items from the latest Load call, replaced rather than merged, used to fill ID and
	/// productType and to validate purchases.
	/// </summary>
	private List<AppstoreItem> m_IAPObjectList = new List<AppstoreItem>();

	/// <summary>
	/// Gem items keyed by productId, filled only from the price JSON.
	/// </summary>
	private Dictionary<string, AppstoreItem> m_appStoreItemDict = new Dictionary<string, AppstoreItem>();
	private Dictionary<string, AppstoreItem> m_appStoreItemDictForBundles = new Dictionary<string, AppstoreItem>();


	public bool LocalizedPriceLoading {
		get {
			return m_localizedPriceLoading;
		}
	}


	public bool LocalizedPriceLoaded {
		get {
			return this.m_localizedPriceLoaded; }
	}

	public bool LocalizedPriceLoadingForBundle {
		get {
			return m_localizedBundlePriceLoading; }
	}

	/// <summary>
	/// Localized Price been Loaded or not for Bundles
	/// </summary>
	public bool LocalizedPriceLoadedForBunlde {
		get {
			return m_localizedBundlePriceLoaded; }
	}

	/// <summary>
	/// Returns true in every case.
	/// </summary>
	public bool FirstTimePromo { 
		get {
			return true; 
		}
	}


	void Awake() {
	}

	/// <summary>
	/// Each += here has a matching -= in OnDisable, so re-enabling does not attach the handlers
	/// twice.
	/// </summary>
	void OnEnable() {
		AppstoreManager.marketPurchaseReadyToUse += this.OnProductPriceListLoaded;
		AppstoreManager.marketNotAvailable += this.OnProductPriceListNotLoaded;

		AppstoreManager.marketPurchaseDidSucceed += this.OnPurchaseSucceed;
		AppstoreManager.marketPurchaseDidFail += this.OnPurchaseFail;
		AppstoreManager.marketPurchaseCancelled += this.OnPurchaseCancel;

	}

	void OnDisable() {
		AppstoreManager.marketPurchaseReadyToUse -= this.OnProductPriceListLoaded;
		AppstoreManager.marketNotAvailable -= this.OnProductPriceListNotLoaded;

		AppstoreManager.marketPurchaseDidSucceed -= this.OnPurchaseSucceed;
		AppstoreManager.marketPurchaseDidFail -= this.OnPurchaseFail;
		AppstoreManager.marketPurchaseCancelled -= this.OnPurchaseCancel;
	}


	/// <summary>
	/// Stores itemsToLoad as the reference list used to fill in ID and productType after prices
	/// arrive, and to validate purchases. Marks the shop as Gems, so the prices fill the gem
	/// dictionary.
	/// </summary>
	public void LoadProductList(List<AppstoreItem> itemsToLoad) {

		Debug.Log("Loading Product List");
		
		List<AppstoreItem> appStoreItem = new List<AppstoreItem>();
		m_IAPObjectList = itemsToLoad;
		m_currentShop = ShopState.ShopStateGems;
		
        // Queues items only while no gem prices are stored; otherwise an empty list goes to the
        // coroutine, which then returns at once because the loaded flag was set before the
        // dictionary was filled.
        if (m_appStoreItemDict.Count == 0)
        {
            foreach (AppstoreItem item in itemsToLoad)
            {
                Debug.Log("--> loading IAPObject into list <---");
                appStoreItem.Add(item);
            }
		}
		
		// The count logged is the stored gem dictionary, not the number of items just queued.
		Debug.Log("Finish loading Product List. Total item in list: " + m_appStoreItemDict.Count);
		
		StartCoroutine("GetLocalizedProductList", appStoreItem);
    }

	public IEnumerator GetLocalizedProductList(List<AppstoreItem> items) {
		
		Debug.Log("Getting Localised Product List for Gems");
		
		// Returns at once when prices are loaded; if a request is already in flight it also ends
		// without waiting, since only the call that set the flag loops.
		if (m_localizedPriceLoaded) {
			Debug.Log("Localized product list already exists for Gems. Breaking from function");
			yield break;
		}
		
		if (!m_localizedPriceLoading) {
			m_localizedPriceLoading = true;
			
			AppstoreManager.LoadProductList(items);
			
			// Ends once OnProductPriceListLoaded or OnProductPriceListNotLoaded clears the flag.
			while (m_localizedPriceLoading)
            { 
				yield return null;
            }
		}
	}

	public void LoadProductListForBundles(List<AppstoreItem> itemsToLoad) {
		
		Debug.Log("Loading Product List");
		
		List<AppstoreItem> appStoreItem = new List<AppstoreItem>();
		m_IAPObjectList = itemsToLoad;
		m_currentShop = ShopState.ShopStateBundle;
		
		// Unlike the gem path, this checks the loaded flag rather than the dictionary count.
		if (!m_localizedBundlePriceLoaded) {
			foreach (AppstoreItem item in itemsToLoad) {
				Debug.Log("--> loading IAPObject into list <---");
				appStoreItem.Add(item);
			}
		}
		
		Debug.Log("Finish loading Product List. Total item in list: " + m_appStoreItemDict.Count);
		
		StartCoroutine("GetLocalizedProductListForBundles", appStoreItem);
	}

	public IEnumerator GetLocalizedProductListForBundles(List<AppstoreItem> items) {
		
		Debug.Log("Getting Localised Product List For Bundles");
		
		if (m_localizedBundlePriceLoaded) {
			Debug.Log("Localized product list already exists For Bundles. Breaking from function");
			yield break;
		}
		
		if (!m_localizedBundlePriceLoading) {
			m_localizedBundlePriceLoading = true;
			
			AppstoreManager.LoadProductList(items);
			
			// Only OnProductPriceListLoaded with m_currentShop set to bundles clears this flag, so
			// the loop keeps yielding until that happens.
			while (m_localizedBundlePriceLoading) { 
				yield return null;
			}
		}
	}


	/// <summary>
	/// type 1 reads the bundle dictionary and 0 the gem dictionary; any other type, or an unknown
	/// id, gives null.
	/// </summary>
	public  AppstoreItem getItemWithProductID(string productId, int type) {
		
		AppstoreItem returnItem = null;
		
		if (type == 1) {
			m_appStoreItemDictForBundles.TryGetValue(productId, out returnItem);
		} else if (type == 0) {
			m_appStoreItemDict.TryGetValue(productId, out returnItem);
		}
		
		return returnItem;
	}
	
	/// <summary>
	/// Linear search returning the first item with a matching productId, or null when the list is
	/// null or has no match.
	/// </summary>
	private AppstoreItem getActualItemDetail(string pid) {
		if(m_IAPObjectList != null) {
			foreach(AppstoreItem item in m_IAPObjectList) {
			  	if(item.productId.Equals(pid)) {
					return item;
				}
			}
		}	
			
		return null;
	}

	public void BuyProduct(AppstoreItem item) {
		Debug.Log("Going to buy product of ID" + item.ID + " And Type " + item.productType + " And Product Id" + item.productId);

		AppstoreManager.BuyProduct(item);
	}
	
	#region  Appstore callbacks

	private void OnProductPriceListLoaded (string localizedPriceListJson) {


		Debug.Log("Product Price List Finish Loading with json" + localizedPriceListJson);
		ObriTro.Service.Get<PopupService>().HidePolling();
		// Flags are updated before parsing so that even an empty payload ends the waiting
		// coroutine.
		if (m_currentShop == ShopState.ShopStateBundle) {
			m_localizedBundlePriceLoaded = true;
			m_localizedBundlePriceLoading = false;
			
		} else if (m_currentShop == ShopState.ShopStateGems) {
			m_localizedPriceLoaded = true;
			m_localizedPriceLoading = false;
		}
		
		// An empty payload returns without raising OnProductListLoadCompleted.
		if(string.IsNullOrEmpty(localizedPriceListJson)) {
			return;
		}
		
		// Expects a JSON array of string-to-string objects; every entry needs the seven keys read
		// below, or the indexer throws KeyNotFoundException.
		Dictionary<string , string>[] localizedPriceList = JsonReader.Deserialize<Dictionary<string , string>[]>(localizedPriceListJson);
		foreach (Dictionary<string, string> localizedPrices in localizedPriceList) {
			
				AppstoreItem item = new AppstoreItem ();
				
				item.productId = localizedPrices ["productIdentifier"];
				item.localizedTitle = localizedPrices ["localizedTitle"];
				item.localizedDescription = localizedPrices ["localizedDescription"];
				item.localizedPriceString = localizedPrices ["localizedPrice"];
				item.locale = localizedPrices ["localeCode"];
				item.currency = localizedPrices ["currencyCode"];
				item.price = System.Convert.ToSingle (localizedPrices ["price"]);
						
				// consumable is optional; when absent the field keeps its default.
				if (localizedPrices.ContainsKey ("consumable")) {
						item.consumable = System.Convert.ToInt32 (localizedPrices ["consumable"]);
				}
						
				AppstoreItem actualItem = getActualItemDetail (item.productId);

				// Products missing from the recorded list keep default ID and productType.
				if(actualItem != null) {
						item.ID = actualItem.ID;
						item.productType = actualItem.productType;
				}
		
						
				if (m_currentShop == ShopState.ShopStateGems) {
						Debug.Log("Product ID " + item.productId + " Added into m_appStoreItemDict Dictionary");
						// Add throws ArgumentException on a productId already present; the loaded
						// flags keep a second fill of the same shop from starting through the Get
						// coroutines.
						m_appStoreItemDict.Add(item.productId, item);
				} else if (m_currentShop == ShopState.ShopStateBundle) 
				{
						Debug.Log("Product ID " + item.productId + " Added into m_appStoreItemDictForBundles Dictionary");
						m_appStoreItemDictForBundles.Add(item.productId, item);
				}
		
		}
		Debug.Log("Going to Invoke event OnProductListLoadCompleted");
		OnProductListLoadCompleted.InvokeEvent ();
	}
	
	
	/// <summary>
	/// Hides the polling popup and ends the gem wait loop; the failure event fires only when it has
	/// subscribers.
	/// </summary>
	private void OnProductPriceListNotLoaded() {
		ObriTro.Service.Get<PopupService>().HidePolling();
		m_localizedPriceLoading = false;
		
		if(OnProductListLoadFailed != null) {
			OnProductListLoadFailed.InvokeEvent();
		}
	}

	/// <summary>
	/// Matches only against the most recently loaded list; the event carries the recorded item, not
	/// the one passed in, and an unmatched id throws IAPException after the popup is hidden.
	/// </summary>
	private void OnPurchaseSucceed(AppstoreItem item, Dictionary<string, object> serverData) {
		ObriTro.Service.Get<PopupService>().HidePolling();
		
		bool isValidItem = false;
		foreach(AppstoreItem iapObject in m_IAPObjectList) 
		{
			if (item.productId.Equals(iapObject.productId)) 
			{
				isValidItem = true;
				OnPurchaseDone.InvokeEvent(true, iapObject, serverData);
				break;
			}
		}	
		if(!isValidItem) {
			throw new IAPException("Invalid Item");
		}
	}
	
	private void OnPurchaseFail(string error) {
		ObriTro.Service.Get<PopupService>().HidePolling();
		// Failure reuses OnPurchaseDone with false and puts the error string where success passes
		// the item.
		OnPurchaseDone.InvokeEvent(false, error, null);
	}
	
	private void OnPurchaseCancel() {
		ObriTro.Service.Get<PopupService>().HidePolling();
		OnPurchaseCancelled.InvokeEvent(null);
	}
	#endregion
}
	
/// <summary>
/// IAP exception.
/// </summary>
public class IAPException : System.Exception
{
	public IAPException()
	{
	}
	
	public IAPException(string message)
			: base(message)
	{
	}
	
	public IAPException(string message, System.Exception inner)
			: base(message, inner)
	{
	}
}
