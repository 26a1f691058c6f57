/*
 * Holds purchase data: AppstoreItem describes a product and its purchase, and PaymentTransaction
 * is the store transaction attached to it. Each class can be built from explicit values or from a
 * DictionaryExtended. ToDict writes the object back using the same keys, so a ToDict result
 * wrapped in DictionaryExtended rebuilds an equal object. AppstoreItem nests its transaction under
 * "PaymentTransaction" only when one is present. The localized title, description and price string
 * are not filled by any constructor here and are not written by ToDict.
 */
using System;
using System.Collections.Generic;

using ObriTro;

public sealed class AppstoreItem {

	public AppstoreItem()
	{
	}	

	/// <summary>
	/// Currency and locale are not set by this constructor and stay null.
	/// </summary>
	public AppstoreItem(int id, 
						int productType, 
						string productId,
						string itemId, 
						string price, 
						Consumable consumable, 
						PaymentTransaction transaction = null,
						string token = "",
						string userId = "")
	{
		this.ID = id;
		this.itemId = itemId;
		this.productId = productId;
		this.productType = productType;
		
		float priceFloat;
		// Strips "$" and parses the rest: "$1.99" becomes 1.99f, while an unparsable string such
		// as "abc" leaves priceFloat at 0. A null price throws on Replace.
		float.TryParse(price.Replace("$", string.Empty), out priceFloat);
		this.price = priceFloat;
		
		// The enum is stored as its int value, which is the form ToDict and the dictionary
		// constructor use.
		this.consumable = (int)consumable;
		this.PaymentTransaction = transaction;
		this.token = token;
		this.userId = userId;
	}


	/// <summary>
	/// Reads the same keys ToDict writes, including "_id" for ID.
	/// </summary>
	public AppstoreItem(DictionaryExtended dict)
	{
		this.ID = dict.Get<int>("_id");
		this.itemId = dict.Get<string>("itemId");
		this.productId = dict.Get<string>("productId");
		this.productType = dict.Get<int>("productType");
		this.consumable = dict.Get<int>("consumable");
		// Price is fetched as a plain object and converted, so a number stored as double or int
		// both load; Convert.ToSingle turns null into 0.
		this.price = System.Convert.ToSingle(dict.Get<System.Object>("price"));
		this.token = dict.Get<string>("token");
		this.userId = dict.Get<string>("userId");
		this.currency = dict.Get<string>("currency");
		this.locale = dict.Get<string>("locale");
		
		// When this lookup yields null the item gets no transaction, which matches ToDict leaving
		// the key out.
		Dictionary<string, object> transactionDict = dict.Get<Dictionary<string, object>>("PaymentTransaction");
		if (transactionDict != null) {
			this.PaymentTransaction =  new PaymentTransaction(new DictionaryExtended(transactionDict));			
		} else {
			this.PaymentTransaction = null;
		}
	}


	public override string ToString() {   
	  return string.Format ("[AppstoreItem: localizedTitle={0}, localizedDescription={1}, localizedPriceString={2}, currency={3}, locale={4}, price={5}, itemId={6}, productId={7}, productType={8}, consumable={9}, PaymentTransaction={10}, token={11}, userId={12}]", localizedTitle, localizedDescription, localizedPriceString, currency, locale, price, itemId, productId, productType, consumable, PaymentTransaction, token, userId);
	 }  

	// properties receive from StoreKit
	public int ID { get; set; }
	
	/// <summary>
	/// Not set by any constructor shown and not saved by ToDict, so it is lost on a save and load
	/// round trip.
	/// </summary>
	public string localizedTitle { get; set; }
	
	public string localizedDescription { get; set; }
	
	public string localizedPriceString { get; set; }

	public string currency { get; set; }

	public string locale { get; set; }

	/// <summary>
	/// Parsed from a "$"-prefixed string in the value constructor, or converted from a stored
	/// number in the dictionary constructor.
	/// </summary>
	public float price { get; set; }

	public string itemId { get; set; }
	
	public string productId { get; set; }        // @required
	
	public int productType { get; set; }            // @required
	
	public int consumable { get; set; }        // @required

	public PaymentTransaction PaymentTransaction { get; set; }

	public string token { get; set; }        // @required

	public string userId { get; set; } 


	/// <summary>
	/// Null fields are written as null values; the transaction key appears only when
	/// PaymentTransaction is set.
	/// </summary>
	public Dictionary<string,object> ToDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("_id", this.ID);
		dict.Add("itemId", this.itemId);
		dict.Add("productId", this.productId);
		dict.Add("productType", this.productType);
		dict.Add("price", this.price);
		dict.Add("consumable", this.consumable);
		dict.Add("token", this.token);
		dict.Add("userId", this.userId);
		dict.Add("currency", this.currency);
		dict.Add("locale", this.locale);
		if (this.PaymentTransaction != null) {
			dict.Add("PaymentTransaction", this.PaymentTransaction.ToDict());
		}	
		return dict;
	}
}

/// <summary>
/// Transaction data attached to an AppstoreItem; its transactionIdentifier is the key under which
/// AppstoreManager files items.
/// </summary>
public sealed class PaymentTransaction {

	public PaymentTransaction()
	{
	}	
    
    /// <summary>
    /// Builds a transaction from a receipt alone: the other strings are empty rather than null, and
    /// the state is 0.
    /// </summary>
    public PaymentTransaction(string transactionReceipt)
    {
        this.transactionIdentifier = string.Empty;
        this.transactionReceipt=transactionReceipt;
        this.transactionSignature=string.Empty;
        this.transactionDate=string.Empty;
        this.transactionState=0;
    }

    /// <summary>
    /// Uses the same keys as ToDict below, so the two round-trip.
    /// </summary>
    public PaymentTransaction(DictionaryExtended dict)
    {
        this.transactionIdentifier = dict.Get<string>("transactionIdentifier");
        this.transactionReceipt=dict.Get<string>("transactionReceipt");
        this.transactionSignature=dict.Get<string>("transactionSignature");
        this.transactionDate=dict.Get<string>("transactionDate");
        this.transactionState=dict.Get<int>("transactionState");
    }	

	public string  transactionIdentifier { get; set; }
	
	public string  transactionReceipt { get; set; }
	
	public string  transactionSignature { get; set; }

	public string transactionDate { get; set; }
    
    /// <summary>
    /// Stored as a raw int and only copied, never interpreted, in this code.
    /// </summary>
    public int transactionState { get; set; }


	public Dictionary<string,object> ToDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("transactionIdentifier", this.transactionIdentifier);
		dict.Add("transactionReceipt", this.transactionReceipt);
		dict.Add("transactionSignature", this.transactionSignature);
		dict.Add("transactionDate", this.transactionDate);
		dict.Add("transactionState", this.transactionState);
		return dict;
	}	
}
