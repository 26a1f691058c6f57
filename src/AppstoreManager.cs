/*
 * Handles in-app purchases on the Unity side. Callback methods receive store results as strings. A
 * successful purchase is checked against a local transaction history, sent to the server for
 * receipt verification, and its outcome is raised through static C# events. The history is two
 * dictionaries keyed by transaction identifier and indexed by STATUS: UNSENT holds purchases
 * waiting for a verification response, and SENT holds those whose response has arrived, whether it
 * passed or failed. loadTransactionHistory must run before any history method, because
 * s_transactionHistory is null until then. Every change is saved to the "thistory" file as JSON,
 * then encrypted, then gzipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityExtensions;
using Ionic.Zlib;
using ObriTro;

public class AppstoreManager : MonoBehaviour
{
	/// <summary>
	/// Used as array indices: SENT is 0 and UNSENT is 1, both in s_transactionHistory and in the
	/// object array written to disk.
	/// </summary>
	private enum STATUS {								
		SENT, UNSENT
	}

	// static data
	private static AppstoreManager s_instance;
	private static GameObject s_gameObject;
    /// <summary>
    /// Makes loadTransactionHistory read the file only once; later calls keep the history already
    /// in memory.
    /// </summary>
    private static bool transactionLoaded;
	/// <summary>
	/// The single purchase waiting for verification. A second purchase that starts before the
	/// response arrives overwrites it, and OnVerifyReceiptResponse clears it.
	/// </summary>
	private static AppstoreItem s_savedItem;
	/// <summary>
	/// Null until loadTransactionHistory runs; hasUnsentItems, sendNextInUnsent and the success
	/// path throw NullReferenceException before that.
	/// </summary>
	private static Dictionary<string, AppstoreItem>[] s_transactionHistory;

#region C# events
	
	public static event Action<string> marketPurchaseReadyToUse; // (string localizedPriceDic)
	public static event Action marketNotAvailable;

	public static event Action<AppstoreItem, Dictionary<string, object>> marketPurchaseDidSucceed; 
	public static event Action<string> marketPurchaseDidFail; 
	public static event Action marketPurchaseCancelled; 

#endregion


#region MonoBehaviour
	void Awake()
	{
		DontDestroyOnLoad(this);
	}
#endregion
	
#region public static method

	// finds or creates the AppstoreManager instance
	public static void MakeAlive()
	{
		if (s_instance == null)
		{
			// Reuses a manager that already exists in the scene, and creates a GameObject named
			// "AppstoreManager" only when none is found.
			s_instance = FindObjectOfType(typeof(AppstoreManager)) as AppstoreManager;
            if (s_instance == null)
            {	
				s_gameObject = new GameObject("AppstoreManager");
                s_instance = s_gameObject.AddComponent<AppstoreManager>();
            }
		}
	}


	public static void Init(string secret)
	{
		MakeAlive();		
	}

	public static bool CanMakePurchase()
	{
		return false;
	}

	// check whether products list returned from store already
	public static bool ProductsListLoaded()
	{
		if (CanMakePurchase()) {
			return false;
		}
		
		return false;
	}


	public static void LoadProductList(List<AppstoreItem> itemList) 
	{ 		
		if (CanMakePurchase()) {
		}
	}
	

	public static void BuyProduct(AppstoreItem item)
	{
		// Marks a purchase as in progress and keeps the item. OnMarketPurchaseDidSucceed later
		// replaces it with the item deserialized from the store result.
		GameStatus.InAppPurchasing = true;
		s_savedItem = item;
	}


	// retry purchase transaction for items in the unsent list 
	public static bool hasUnsentItems()
	{		
		return s_transactionHistory[(int)STATUS.UNSENT].Count > 0;
	}

	public static void sendNextInUnsent()
	{		
		if (s_transactionHistory[(int)STATUS.UNSENT].Count > 0) {
			// Sends one unsent item per call. It stays in UNSENT until its response moves it to
			// SENT, so calling again before that response arrives resends the same item.
			AppstoreItem item = s_transactionHistory[(int)STATUS.UNSENT].First().Value;
			GameStatus.InAppPurchasing = true;
            s_savedItem = item;
			Service.Get<ServerService>().VerifyReceipt(Service.Get<IAPService>().FirstTimePromo, 
			                                           item, 0, 
			                                           	OnVerifyReceiptResponse); 
		}	
	}
#endregion


#region public function (called on swift side)

	public void OnMarketReadyToUse(string localizedPriceDic)
	{
		if (marketPurchaseReadyToUse != null) {
			marketPurchaseReadyToUse(localizedPriceDic);
		}
	}	

	public void OnMarketNotAvailable()
	{
		if (marketNotAvailable != null) {
			marketNotAvailable();
		}		
	}

	public void OnMarketPurchaseDidSucceed(string result)
	{		
        D.LogPurchaseInfo("OnMarketPurchaseDidSucceed function called with result: " + result);
		Debug.Log("OnMarketPurchaseDidSucceed function called with result " + result);

		// The store result is JSON that JsonFx maps onto AppstoreItem's properties.
		AppstoreItem item = JsonFx.Json.JsonReader.Deserialize<AppstoreItem>(result) as AppstoreItem;
		
		// update item containing more information
		AppstoreItem dataItem = Service.Get<IAPService>().getItemWithProductID(item.productId, item.productType);
		if (dataItem!= null) {
			item.ID = dataItem.ID;	
			item.currency = dataItem.currency;
			item.price = dataItem.price;
			item.locale = dataItem.locale;
		} else {
			Debug.Log("OnMarketPurchaseDidSucceed Data item is NULL");
		}
		
        // isSent treats a missing item, a missing transaction, or a transaction identifier already
        // in SENT as a failure, so a replayed transaction is not verified twice.
        if (isSent(item)) {
            // alert something has gone wrong.
            OnMarketPurchaseDidFail(null);
        } else {
            Debug.Log("OnMarketPurchaseDidSucceed Going to verify Item pack_id " + item.ID + " Currency Type " + item.currency + " and Price" + item.price);
            // Records the purchase as unsent and writes it to disk before the network call, so if
            // no response ever arrives it can still be retried through sendNextInUnsent.
            addToUnsentList(item);
			s_savedItem = item;
			Service.Get<ServerService>().VerifyReceipt(Service.Get<IAPService>().FirstTimePromo, 
			                                           item, 0, 
			                                           	OnVerifyReceiptResponse); 
		}
	}	
	

	public void OnMarketPurchaseDidFail(string error)
	{				
		// Clears the in-progress flag before notifying; the error may be null when called from the
		// duplicate check above.
		GameStatus.InAppPurchasing = false;
		if (marketPurchaseDidFail != null) {			
			marketPurchaseDidFail(error);
		}
	}


	public void OnMarketPurchaseCancelled()
	{
		GameStatus.InAppPurchasing = false;
		if (marketPurchaseCancelled != null) {
			marketPurchaseCancelled();
		}		
	}
#endregion

#region local helper function

	private static bool PlayerHasBELRENEXLiveUserID()
	{
		ObriTro.Player p1 = GameLoader.Instance.GameStateManager.GamePlayer;
		// Casting to object forces a reference null check, bypassing any overloaded == on Player;
		// the method returns true only for a player with a non-empty ID.
		if ((object)p1 != null && !string.IsNullOrEmpty(p1.BELRENEXLiveUserID))
		{	
			return true;
		}
		return false;
	}
	
	// ServerService Handlers
	
#region VerifyReceipt
	
	private static void OnVerifyReceiptResponse(object[] param)
	{
		// param[0] must be an HttpResponse, and its decoded body is parsed as a JSON object.
		HttpResponse res = param[0] as HttpResponse;		
		Debug.Log("OnVerifyReceiptResponse response = " + res.GetDecodedResponse());  
		Dictionary<string, object> responseData = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(res.GetDecodedResponse());
		// Success needs both an HTTP success and a topup_amount above 0; for example topup_amount
		// 0 counts as a failure. A body without that key throws KeyNotFoundException.
		if (res.IsSuccess() && Convert.ToInt32(responseData["topup_amount"]) > 0) {
			
			// second verification against the sent list
			if (transactionAlreadySent(s_savedItem.PaymentTransaction.transactionIdentifier)) {
				// fail
				if (marketPurchaseDidFail != null) {
					marketPurchaseDidFail("Verification failed!");
				}
			} else {
				// success		
				if (marketPurchaseDidSucceed != null) {
					marketPurchaseDidSucceed(s_savedItem, responseData);
				}
			}
			 
		} else {
			if (marketPurchaseDidFail != null) {
				marketPurchaseDidFail("Verification failed!");
			} 
		}	
		  
		// Runs for every outcome: the item moves from UNSENT to SENT even when verification
		// failed, so sendNextInUnsent will not retry it.
		addToSentList(s_savedItem);
		
		s_savedItem = null;
		GameStatus.InAppPurchasing = false;

		// sync player state after verification

		Service.Get<ServerService>().Connect(0, null);
	}
	
#endregion
	
	
#endregion


#region transaction history processing	
	private static bool transactionAlreadySent(string transactionIdentifier) 
	{
		return s_transactionHistory[(int)STATUS.SENT].ContainsKey(transactionIdentifier);
	}


	private static bool isSent(AppstoreItem item)
	{
		// The checks short-circuit left to right, so the dictionary lookup only runs when a
		// transaction exists.
		return item == null  || item.PaymentTransaction == null || s_transactionHistory[(int)STATUS.SENT].ContainsKey(item.PaymentTransaction.transactionIdentifier);
	}

	private static void addToSentList(AppstoreItem item)
	{
		if (item.PaymentTransaction != null) {
			// The indexer overwrites rather than adds, so recording the same identifier twice does
			// not throw; removing an absent key from UNSENT does nothing.
			s_transactionHistory[(int)STATUS.SENT][item.PaymentTransaction.transactionIdentifier] = item;
			s_transactionHistory[(int)STATUS.UNSENT].Remove(item.PaymentTransaction.transactionIdentifier);
			saveTransactionHistory();
		}
	}
	
	private static void addToUnsentList(AppstoreItem item)
	{
		if (item.PaymentTransaction != null) {
			// Items without a transaction are never recorded and are not saved.
			s_transactionHistory[(int)STATUS.UNSENT][item.PaymentTransaction.transactionIdentifier] = item;
			saveTransactionHistory();
		}
	}


	public static void loadTransactionHistory()
	{
        if (transactionLoaded) {
            return;
        }

        // Fresh empty dictionaries are created first, so the history is non-null but empty when
        // the file is missing or empty.
        s_transactionHistory = new Dictionary<string, AppstoreItem>[2] {
			new Dictionary<string, AppstoreItem>(), new Dictionary<string, AppstoreItem>()
		};

		string filepath = LocalPath.GameStatePath;
		// fullpath is plain concatenation, so it relies on GameStatePath ending with a directory
		// separator.
		string fullpath = filepath + "thistory"; 
		if (ObriTroUtilities.CheckForExists(filepath,"thistory")) {
			try {			
				byte[] data = File.ReadAllBytes(fullpath);                
				
				if (data!= null && data.Length>0) {
                    // Reverses saveTransactionHistory step by step: gunzip, decrypt, then JSON
                    // into an object array with SENT at index 0 and UNSENT at index 1.
                    string tmp = GZipStream.UncompressString(data);
					object[] obj = JsonFx.Json.JsonReader.Deserialize<object[]>(EncryptionExtensions.Decrypt(tmp));
					// Each slot is loaded only if it deserialized as a string-keyed dictionary;
					// every entry is rebuilt through AppstoreItem's dictionary constructor.
					if (obj[0].GetType().Equals(typeof(Dictionary<string, object>))) {
						Dictionary<string, object> dict = (Dictionary<string, object>)obj[(int)STATUS.SENT];
						foreach (KeyValuePair<string, object> kvp in dict) {
							AppstoreItem item = new AppstoreItem(new DictionaryExtended((Dictionary<string, object>)kvp.Value));
							s_transactionHistory[(int)STATUS.SENT].Add(kvp.Key, item);
						}
					}
					
					if (obj[1].GetType().Equals(typeof(Dictionary<string, object>))) {
						var dict = (Dictionary<string, object>)obj[(int)STATUS.UNSENT];
						foreach (KeyValuePair<string, object> kvp in dict) {
							AppstoreItem item = new AppstoreItem(new DictionaryExtended((Dictionary<string, object>)kvp.Value));
							s_transactionHistory[(int)STATUS.UNSENT].Add(kvp.Key, item);
						}
					}					
				}
			}            
			catch (ZlibException ex) {
                throw new System.SystemException("Invalid Data compression: " + ex.Message);
			}
		}
        // Set even when no file exists, so an empty history counts as loaded.
        transactionLoaded = true;
	}	


	/// <summary>
	/// Rewrites the whole history on every add, converting each item with ToDict under its
	/// transaction identifier.
	/// </summary>
	private static void saveTransactionHistory()
	{
		string filepath = LocalPath.GameStatePath;
		string fullpath = filepath + "thistory";
		// create sub path first
		Directory.CreateDirectory(filepath);
		
		Dictionary<string, object>[] transactions = new Dictionary<string, object>[2] {
			new Dictionary<string, object>(), new Dictionary<string, object>()
		};
		foreach (KeyValuePair<string, AppstoreItem> kvp in s_transactionHistory[(int)STATUS.SENT]) {
			transactions[(int)STATUS.SENT].Add(kvp.Key, kvp.Value.ToDict());
		}

		foreach (KeyValuePair<string, AppstoreItem> kvp in s_transactionHistory[(int)STATUS.UNSENT]) {
			transactions[(int)STATUS.UNSENT].Add(kvp.Key, kvp.Value.ToDict());
		}

		// Serialize, encrypt, then compress; loadTransactionHistory undoes these in reverse order.
		string tmp =  JsonFx.Json.JsonWriter.Serialize(transactions).Encrypt();
		byte[] data = GZipStream.CompressString(tmp);

		// FileMode.Create truncates any existing file. Write errors are only logged, so callers
		// are not told and the history in memory stays as it was.
		using(FileStream stream = new FileStream(fullpath, System.IO.FileMode.Create)){	
			try	{
				stream.Write(data, 0, data.Length);			}			
			catch (SystemException ex)			{
				Debug.Log("Exception occoured while writing" + ex.Message);			}			finally				{				stream.Close();				}
		}
	}
#endregion
}
