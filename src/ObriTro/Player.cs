/*
 * Holds one player account's state. Most numeric counters are stored as SecureInt fields and
 * exposed as int properties. ToDict and FromDict convert the account to and from a dictionary with
 * short keys, and the two methods use the same keys. processServerResponse applies a login result
 * and processSyncData applies a sync result. The currency and resource mutators set the dirty
 * flag, and GetUniqueID hands out card ids by incrementing max_id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
	public class Player 
	{
		public string	game_user_id = null;
		public string	name;
		public AccountType	account_type;
		public bool		tutorial_complete 		= false;
		public int		increase_max_inventory 	= 0;
		/// <summary>
		/// Incremented by GetUniqueID before each id is returned, so starting from 0 the first id
		/// handed out is 1.
		/// </summary>
		public uint		max_id = 0;						// maximum id used to identify cards in the account
		/// <summary>
		/// Set true by the currency mutators, by DeductResource and by both server-processing
		/// methods. AddResource assigns it its save argument, so it can also clear the flag.
		/// </summary>
		public bool		is_dirty = false;
		public bool		isSaveDisable = false;

		public bool		has_dlc = false;
		public string	server_identifier;

		public String BELRENEXLiveToken = null;
		public String BELRENEXLiveUserID = null;

		public TYPE_SOCIAL social_type = TYPE_SOCIAL.TYPE_NONE;
		public string		social_id = null;

		public uint		seq_spending_transaction =0;
		public int		vip_rank = 0;

		public string 	referral_id;

		/// <summary>
		/// These are read and written only through the int properties below, which rely on
		/// SecureInt converting to and from int.
		/// </summary>
		private SecureInt	_exp;							// account experience
		private SecureInt	_max_exp;						// experience needed to reach next level
		private SecureInt	_level;							// account level
		private SecureInt	_premium_currency;				// shinystones
		private SecureInt	_premium_currency_purchased;	// premium purchased at android store
		private SecureInt	_primary_currency_purchased;	// primary purchased at android store
		private SecureInt	_primary_currency_free;			// primary from free vip currency
		private SecureInt	_social_currency;				// Guild Gold
		private SecureInt	_arena_coin;

		private SecureInt	_unit_inventory_capacity_cap;
		private SecureInt	_unit_inventory_capacity_purchased;
		private SecureInt	_item_inventory_capacity_purchased;
		private SecureInt	_friend_capacity_cap;
		private SecureInt	_friend_capacity_purchased;
		private SecureInt 	_team_capacity_cap;
		/// <summary>
		/// The two online times are plain longs, not SecureInt, and are stored and returned
		/// unchanged.
		/// </summary>
		private long 		_last_online_time;
		private long 		_previous_online_time;
		private SecureInt 	_consecutive_login_days;

		private SecureInt	_gacha_seq;

		// client's estimation of ( server time - client time )
		private SecureInt	_server_time_difference;

		// only update using latest server time
		private double		_server_time = 0.0f;

		/// <summary>
		/// Stays null until FromDict finds a "res" entry. AddResource, DeductResource and
		/// GetResource call ContainsKey on it directly, so it must be set before they run.
		/// </summary>
		public Dictionary<string, uint> resources;

		// constructor
		public Player() {;}
		/// <summary>
		/// Wraps the raw dictionary in DictionaryExtended and chains to the constructor that loads
		/// it through FromDict.
		/// </summary>
		public Player(Dictionary<string, object> dictionary) : this(new DictionaryExtended(dictionary))
		{}
		
		public Player(DictionaryExtended info) {
			FromDict(info);
		}

		public int exp
		{
			set { _exp = value; }
			get { return _exp; }
		}
		public int max_exp
		{
			set { _max_exp = value; }
			get { return _max_exp; }
		}
		public int level
		{
			set{ _level = value; }
			get { return _level; }
		}
		public int premium_currency
		{
			set{ _premium_currency = value; }
			get { return _premium_currency; }
		}
		public int premium_currency_purchased
		{
			set{ _premium_currency_purchased = value; }
			get { return _premium_currency_purchased; }
		}
		public int primary_currency_purchased
		{
			set{ _primary_currency_purchased = value; }
			get { return _primary_currency_purchased; }
		}
		public int primary_currency_free
		{
			set{ _primary_currency_free = value; }
			get { return _primary_currency_free; }
		}
		public int social_currency
		{
			set{ _social_currency = value; }
			get { return _social_currency; }
		}
		public int arena_coin
		{
			set{ _arena_coin = value; }
			get { return _arena_coin; }
		}
		public int unit_inventory_capacity_cap
		{
			set{ _unit_inventory_capacity_cap = value; }
			get { return _unit_inventory_capacity_cap; }
		}
		public int unit_inventory_capacity_purchased
		{
			set{ _unit_inventory_capacity_purchased = value; }
			get { return _unit_inventory_capacity_purchased; }
		}
		public int item_inventory_capacity_purchased
		{
			set{ _item_inventory_capacity_purchased = value; }
			get { return _item_inventory_capacity_purchased; }
		}
		public virtual int friend_capacity_cap
		{
			set{ _friend_capacity_cap = value; }
			get { return _friend_capacity_cap; }
		}
		public int friend_capacity_purchased
		{
			set{ _friend_capacity_purchased = value; }
			get { return _friend_capacity_purchased; }
		}
		public int team_capacity_cap
		{
			set{ _team_capacity_cap = value; }
			get { return _team_capacity_cap; }
		}
		public long last_online_time
		{
			set{ _last_online_time = value; }
			get { return _last_online_time; }
		}
		public long previous_online_time
		{
			set{ _previous_online_time = value; }
			get { return _previous_online_time; }
		}
		public int consecutive_login_days
		{
			set{ _consecutive_login_days = value; }
			get { return _consecutive_login_days; }
		}
		public int gacha_seq
		{
			set{ _gacha_seq = value; }
			get { return _gacha_seq; }
		}
		public int server_time_difference
		{
			set{ _server_time_difference = value; }
			get { return _server_time_difference; }
		}
		/// <summary>
		/// The setter stores the server time and then recomputes server_time_difference against the
		/// local clock, truncated to int. Example: server 1000.7 and local 990.2 give (int)10.5 =
		/// 10.
		/// </summary>
		public double server_time
		{
			set{
				_server_time = value;
				double current_time = ObriTroUtilities.GetCurrentTime();
				server_time_difference = (int)(server_time - current_time);
			}

			get { return _server_time; }
		}
		
		// returns Dictionary (to be used in SimpleJson)
		public virtual Dictionary<string,object> ToDict()
		{
			// The keys written here are the ones FromDict reads back, so keep both methods in
			// step. Dictionary.Add throws on a repeated key, so each key may appear only once.
			Dictionary<string,object> dict = new Dictionary<string, object>();
			dict.Add("gui", game_user_id);		// Game User ID
			dict.Add("nm", name);				// Player Name
			dict.Add("at", (int)account_type);	// Account type
			dict.Add("tc", tutorial_complete);
			dict.Add("exp", exp);
			dict.Add("mexp", max_exp);
			dict.Add("lvl", level);
			dict.Add("pc", premium_currency);
			dict.Add("sc", social_currency);
			dict.Add("imi", increase_max_inventory);
			dict.Add("mi", max_id);
			dict.Add("uicc", unit_inventory_capacity_cap);
			dict.Add("uicp", unit_inventory_capacity_purchased);
			dict.Add("iicp", item_inventory_capacity_purchased);
			dict.Add("fcc", friend_capacity_cap);
			dict.Add("fcp", friend_capacity_purchased);
			dict.Add("tcc", team_capacity_cap);
			dict.Add("llt", last_online_time);
			dict.Add("plt", previous_online_time);
			dict.Add("cld", consecutive_login_days);
			// The resources dictionary is stored by reference and is null when it was never
			// loaded.
			dict.Add("res", resources);
			dict.Add("gs", gacha_seq);
			dict.Add("dlc", has_dlc);	
			dict.Add("glt", BELRENEXLiveToken);
			dict.Add("gluid", BELRENEXLiveUserID);
			dict.Add("social_type", (int)social_type);
			dict.Add("social_id", social_id);
			dict.Add("server_id", server_identifier);
			dict.Add("seq_spending_transaction", seq_spending_transaction);
			dict.Add("vip_rank", vip_rank);
			return dict;
		}
		
		/// <summary>
		/// Overwrites every field that ToDict writes. Counters go through the property setters, so
		/// they end up in their SecureInt fields.
		/// </summary>
		public virtual void FromDict(DictionaryExtended info)
		{
			game_user_id	= info.Get<string>("gui");
			name			= info.Get<string>("nm");
			account_type	= (AccountType)info.Get<int>("at");

			tutorial_complete = info.Get<bool>("tc");
			
			exp 					= info.Get<int>("exp");
			max_exp 				= info.Get<int>("mexp");
			level 					= info.Get<int>("lvl");
			premium_currency 		= info.Get<int>("pc");
			social_currency 		= info.Get<int>("sc");
			increase_max_inventory	= info.Get<int>("imi");
			// Reading as object and converting lets any boxed numeric type from the parser
			// through. A null value converts to 0, and a negative value throws OverflowException.
			max_id					= Convert.ToUInt32(info.Get<object>("mi"));
			unit_inventory_capacity_cap		= info.Get<int>("uicc");
			unit_inventory_capacity_purchased = info.Get<int>("uicp");
			item_inventory_capacity_purchased = info.Get<int>("iicp");
			friend_capacity_cap 			= info.Get<int>("fcc");
			friend_capacity_purchased 		= info.Get<int>("fcp");
			team_capacity_cap				= info.Get<int>("tcc");
			last_online_time				= Convert.ToInt64(info.Get<object>("llt"));
			previous_online_time			= Convert.ToInt64(info.Get<object>("plt"));
			consecutive_login_days			= info.Get<int>("cld");
			// When "res" is absent, resources keeps its previous value, which is null on a new
			// instance.
			Dictionary<string, object> resources_bson = info.Get<Dictionary<string, object>>("res");
			if(resources_bson != null)
			{
				resources = new Dictionary<string, uint>();
				foreach( var item in resources_bson)
				{
					// A null entry becomes 0. A value that is negative or larger than
					// uint.MaxValue throws and stops the load.
					resources.Add(item.Key, item.Value != null ? Convert.ToUInt32(item.Value) : 0);
				}
			}
			gacha_seq				= info.Get<int>("gs");
			has_dlc					= info.Get<bool>("dlc");
			BELRENEXLiveToken			= info.Get<string>("glt");
			BELRENEXLiveUserID			= info.Get<string>("gluid");
			social_type				= (TYPE_SOCIAL)info.Get<int>("social_type");
			social_id				= info.Get<string>("social_id");
			server_identifier		= info.Get<string>("server_id");
			seq_spending_transaction= Convert.ToUInt32(info.Get<object>("seq_spending_transaction"));
			vip_rank				= info.Get<int>("vip_rank");
		}
		
		/// <summary>
		/// Copies identity, social link, currency, VIP rank and spending sequence from a login
		/// response, then marks the account dirty.
		/// </summary>
		public virtual void processServerResponse( LoginResponse res )
		{
			this.game_user_id	= res.player_key;
			this.social_type	= res.social_type;
			this.social_id		= res.social_id;

			// The response's primary_currency is assigned to the premium_currency counter.
			this.premium_currency = res.primary_currency;
			this.vip_rank = res.vip_rank;
			this.seq_spending_transaction = res.seq_spending_transaction;
			this.is_dirty = true;

			this.referral_id	= res.referred_id;
		}

		/// <summary>
		/// Builds a smaller set of fields with long-form keys. The live id and live token are added
		/// only when they are non-empty.
		/// </summary>
		public virtual Dictionary<string, object> GetCustomData()
		{	
			Dictionary<string, object> custom_data = new Dictionary<string, object>();
			custom_data.Add( "exp", exp );
			custom_data.Add( "level", level );
			custom_data.Add( "primary_currency", premium_currency );
			custom_data.Add( "resources", resources );
			custom_data.Add( "name", name );
			custom_data.Add ("seq_spending_transaction", seq_spending_transaction);

			if (string.IsNullOrEmpty (BELRENEXLiveUserID) == false)
			{
				custom_data.Add( "BELRENEX_live_id", BELRENEXLiveUserID );
			}

			if (string.IsNullOrEmpty (BELRENEXLiveToken) == false) 
			{
				custom_data.Add( "BELRENEX_live_token", BELRENEXLiveToken );
			}

			return custom_data;
		}
		
		/// <summary>
		/// Overwrites every currency counter, the arena coins, the spending sequence and the VIP
		/// rank from a server sync, then marks the account dirty.
		/// </summary>
		public virtual void processSyncData( PlayerSyncInfo data )
		{
			this.premium_currency = data.primary_currency;

			// The total purchased amount goes to premium_currency_purchased. The two primary
			// counters below take their separate purchased and free parts.
			this.premium_currency_purchased = data.total_primary_currency_purchased;
			this.primary_currency_free = data.primary_currency_free;
			this.primary_currency_purchased = data.primary_currency_purchased;

			this.arena_coin = data.arena_coin;
			this.seq_spending_transaction = data.seq_spending_transaction;
			this.vip_rank = data.vip_rank;
			this.IsDirty = true;
		}

		/// <summary>
		/// Each read of this property increments max_id and returns the new value. Example: with
		/// max_id 5, a read returns 6 and leaves max_id at 6. A read does not mark the account
		/// dirty.
		/// </summary>
		public uint GetUniqueID
		{
			get 
			{ 
				max_id ++;
				return max_id; 
			}
		}
		
		public bool IsDirty
		{
			get { return this.is_dirty; }
			set { this.is_dirty = value; }
		}
		
		/// <summary>
		/// Equality counts as enough: 100 against a cost of 100 returns true.
		/// </summary>
		public bool isEnoughPremiumCurrency( int currency)
		{
			if (premium_currency >= currency) return true;
			else	return false;
		}


		public bool isEnoughSocialCurrency( int currency)
		{
			if (social_currency >= currency) return true;
			else	return false;
		}
		
		
		public void AddPremiumCurrency( int amount)
		{
			// The long cast keeps the sum from overflowing int. Example: 2,147,483,000 + 1,000
			// clamps to Int32.MaxValue. A negative amount takes the else branch and has no lower
			// bound.
			if (((long)premium_currency + amount >= Int32.MaxValue))
				premium_currency = Int32.MaxValue;
			else premium_currency += amount;
			
			IsDirty = true;
		}
		
		public void AddSocialCurrency( int amount)
		{
			// Unlike AddPremiumCurrency, this sum has no upper clamp.
			social_currency += amount;
	
			IsDirty = true;
		}
	
		
		public bool DeductSocialCurrency( int currency)
		{
			// The check runs first, so a failed deduction leaves the balance and the dirty flag
			// unchanged.
			if (!isEnoughSocialCurrency(currency)) return false;
				
			social_currency -= currency;
			
			IsDirty = true;
			
			return true;
		}
		
		/// <summary>
		/// Returns false, changing nothing, when the key is missing or the stored amount is below
		/// valToDeduct. Example: 10 stored and 10 requested succeeds and leaves 0.
		/// </summary>
		protected bool DeductResource(string key, uint valToDeduct)
		{			
			if (resources.ContainsKey(key))
			{				
				uint member = resources[key];
				// Check if Account has enough resources.
				if (member >= valToDeduct)
				{
					member -= valToDeduct;
					resources[key] = member;
					IsDirty = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Caps the stored amount at 999999999. Example: 999999990 + 20 stores 999999999. A missing
		/// key returns false and does not create the entry.
		/// </summary>
		protected bool AddResource(string key, uint valToAdd, bool save = true)
		{			
			
			if (resources.ContainsKey(key))
			{				
				uint member = resources[key];
				if ((member + valToAdd) <= 999999999)
					member += valToAdd;
				else 
					member = 999999999;
				
				resources[key] = member;
				// Passing save as false clears the dirty flag even if an earlier change had set
				// it.
				IsDirty = save;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns 0 for a missing key, the same as a key stored with 0.
		/// </summary>
		protected uint GetResource(string key)
		{			
			
			if (resources.ContainsKey(key))
			{
				uint member = resources[key];
				return member;
			}
			
			return 0;
		}	
			
		/// <summary>
		/// Adds the base cap and the purchased extra. friend_capacity_cap is virtual, so a subclass
		/// override changes this total.
		/// </summary>
		public int GetTotalFriendCapacityCap()
		{
			return friend_capacity_cap + friend_capacity_purchased;
		}
		
		/// <summary>
		/// Adds the base cap and the purchased extra.
		/// </summary>
		public int GetTotalUnitInventoryCapacityCap()
		{
			return unit_inventory_capacity_cap + unit_inventory_capacity_purchased;
		}
	}
}
