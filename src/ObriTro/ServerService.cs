/*
 * Builds and sends requests to two back ends: an account server reached through
 * ObriTroDomain.UrlBELRENEXLiveServer and a game server reached through
 * ObriTroDomain.GameServerBaseUrl. Each method joins a base URL with a path or format template
 * from ObriTroDomain, turns its arguments into a body string, and hands both to the HttpService
 * that Service.Get returns, together with the caller's tag and callback. Account-server bodies
 * start from the pairs returned by ObriTroUtilities.GetDeviceAndTokenParams and are escaped as a
 * query string. Game-server bodies go through ObriTroUtilities.GetPostData. The class keeps no
 * state of its own, and each method returns the HttpTask that HttpService gives back, so replies
 * reach the caller through the callback and tag.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace ObriTro
{
    /// <summary>
    /// Server Service which provides server based API requests
    /// </summary>
    public class ServerService : CSingleton
    {
        /// <summary>
        /// The constructor does nothing and the class has no fields, so every method reads its URLs
        /// from ObriTroDomain and resolves HttpService again on each call.
        /// </summary>
        public ServerService()
        {
        }

		/// <summary>
		/// Logs in on the account server with a username and password. Dictionary.Add throws
		/// ArgumentException on a repeated key, so "username" and "password" must not already be
		/// among the keys GetDeviceAndTokenParams returns. The tag and callback go to POST
		/// unchanged, so the caller can match the reply to this request.
		/// </summary>
		public HttpTask LoginToBELRENEXLive(string networkType, string userName, string password, int tag, BELRENEXAction callback = null)
		{
			// The account login reuses the bind URL template, with the network type in slot {0}
			// and a fixed "0" in slot {1}. BindNetworkOnBELRENEXLive fills that same slot from its
			// deleteToken flag.
			string url = ObriTroDomain.UrlBELRENEXLiveServer + string.Format(ObriTroDomain.BindToBELRENEXLiveForFacebookUrl, networkType, "0");

            // Starts from the shared device and token pairs, and the login fields are added to
            // that same dictionary.
            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();
            postDic.Add("username", userName);
            postDic.Add("password", password);

			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			// Only the URL is logged here, not the escaped body.
			D.Log("================================================================================    URL :" + url);

			// The request is marked ServerType.BELRENEXLive, as in every method here that targets
			// UrlBELRENEXLiveServer. The three trailing flags match those of most other
			// account-server calls.
			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		/// <summary>
		/// Logs in on the account server with a third-party network identity instead of a password,
		/// using one access-info field in place of username and password.
		/// </summary>
		public HttpTask LoginToBELRENEXLiveForNetwork(string networkType, string networkAccessToken, string networkUserId, int tag, BELRENEXAction callback = null)
		{
			// This uses the same bind URL template and fixed "0" as LoginToBELRENEXLive. Only the
			// credential field in the body differs.
			string url = ObriTroDomain.UrlBELRENEXLiveServer + string.Format (ObriTroDomain.BindToBELRENEXLiveForFacebookUrl, networkType, "0");

			// The user id and access token are joined with a pipe. For user id "42" and token
			// "abc" the value is "42|abc".
			string networkVal = networkUserId + "|" + networkAccessToken;
			// The field name comes from the network type string that is passed in. For a type
			// string "xyz" the key is "xyz_access_info", so the server sees a different field per
			// network.
			string networkKey = networkType + "_access_info";

            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();
            // Add throws if GetDeviceAndTokenParams already produced a key with this name.
            postDic.Add(networkKey , networkVal);

			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			D.Log("********************************************************************************   URL :" + url);

			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		// forgot passowrd, we are trying to send an email to the id that user gave us,
		// asking him to click a link to reset the yyma password using 
		// which he/she can then login
		public HttpTask ResetBELRENEXLivePassword(string userName, int tag, BELRENEXAction callback = null)
		{
			// Starts a password reset for userName. Only the device and token pairs plus
			// "username" are sent, and no template formatting is needed.
			string url = ObriTroDomain.UrlBELRENEXLiveServer + ObriTroDomain.ResetPasswordUrl;

            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();
            postDic.Add("username", userName);

			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			D.Log("URL :" + url);
			// This logs the full escaped body, device and token pairs included.
			D.Log("escapedQueryStr :" + escapedQueryStr);

			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		// login as guest
		public HttpTask LoginToBELRENEXLiveAsGuest(int tag, BELRENEXAction callback = null)
		{
			// Guest login takes no caller-supplied fields, so the body is only the device and
			// token pairs.
			string url = ObriTroDomain.UrlBELRENEXLiveServer + ObriTroDomain.GuestLoginUrl;

            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();

			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			D.Log("URL :" + url);
			D.Log("escapedQueryStr :" + escapedQueryStr);

			// This differs from the other account-server calls because it passes false as the
			// first of the three trailing flags to POST.
			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, false, true, false);

			return task;
		}

		public HttpTask CheckGuestAccount(int tag, BELRENEXAction callback = null)
		{
			// Sends the same argument-free body as guest login to the check path, but passes true
			// as the first trailing POST flag.
			string url = ObriTroDomain.UrlBELRENEXLiveServer + ObriTroDomain.CheckGuestAccount;

            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();

			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			D.Log("URL :" + url);
			D.Log("escapedQueryStr :" + escapedQueryStr);

			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		/// <summary>
		/// Sign-up formats the single-slot network URL template with networkType only, unlike
		/// LoginToBELRENEXLive, which uses the two-slot template. The body has the same fields as
		/// password login.
		/// </summary>
		public HttpTask SignUpToBELRENEXLive(string networkType, string userName, string password, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.UrlBELRENEXLiveServer + string.Format(ObriTroDomain.BindToBELRENEXLiveForNetworkUrl, networkType);

            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();
            postDic.Add("username", userName);
            postDic.Add("password", password);

			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			D.Log("URL :" + url);

			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		/// <summary>
		/// Links a login method to the account. The URL template and the body fields are both
		/// chosen by comparing networkType with strings from ObriTroUtilities.GetNetwork. The
		/// caller must therefore pass exactly the string GetNetwork returns for that network. Any
		/// other string takes the single-slot URL and the access-info body.
		/// </summary>
		public HttpTask BindNetworkOnBELRENEXLive(string networkAccessToken, string networkType, string networkUserId, string userName, string password, bool deleteToken, int tag, BELRENEXAction callback = null)
		{
			string url;

			// Only Facebook uses the template with a second slot. Every other network type,
			// BELRENEXLive included, goes to the single-slot network URL.
			if( networkType == ObriTroUtilities.GetNetwork(NetworkType.Facebook))
			{
				// Example: deleteToken true fills slot {1} with 1, and false fills it with 0. The
				// two login methods always pass "0" in that slot.
				int  deleteClientToken = deleteToken ? 1 : 0;
				url = ObriTroDomain.UrlBELRENEXLiveServer + string.Format(ObriTroDomain.BindToBELRENEXLiveForFacebookUrl, networkType, deleteClientToken);
			}	
			else
			{
				url = ObriTroDomain.UrlBELRENEXLiveServer + string.Format(ObriTroDomain.BindToBELRENEXLiveForNetworkUrl, networkType);
			}

            // The network-specific fields below are added to the same dictionary, so the
            // duplicate-key rule of the login methods applies here too.
            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();

			// The body depends on the network type. BELRENEXLive sends username and password.
			// Every other network, Facebook included, sends the "<type>_access_info" pair. The
			// token, user id, userName and password arguments not used by the chosen branch are
			// ignored.
			if(networkType == ObriTroUtilities.GetNetwork(NetworkType.BELRENEXLive))
			{
	            postDic.Add("username", userName);
	            postDic.Add("password", password);
			}
			else
			{
				// This uses the same "userId|token" format as LoginToBELRENEXLiveForNetwork. Both
				// methods must keep it the same.
				string networkVal = networkUserId + "|" + networkAccessToken;
				string networkKey = networkType + "_access_info";

				postDic.Add (networkKey , networkVal);
			}

			// The escaping happens after the branch, so both body shapes are encoded the same way.
			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);

			D.Log("URL :" + url);

			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		/// <summary>
		/// Sends only the device and token pairs to the user-info path. No method arguments reach
		/// the body.
		/// </summary>
		public HttpTask UpdateBELRENEXLiveUserInfo(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.UrlBELRENEXLiveServer + ObriTroDomain.UpdateBELRENEXLiveUserInfo;
            Dictionary<string, string> postDic = ObriTroUtilities.GetDeviceAndTokenParams();
			string escapedQueryStr = ObriTroUtilities.EscapeQueryStringFromDictionary(postDic);
			HttpTask task = Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		public HttpTask RegisterBELRENEXLiveDeviceToken(string deviceToken, int tag, BELRENEXAction callback = null)
		{
			// Reads the stored access info because the access token travels in the URL, not in a
			// body.
			Dictionary<string, object> accessInfo = ObriTroUtilities.GetBELRENEXAccessInfo();
			// An empty access-info dictionary gives a null token. string.Format renders a null
			// argument as an empty string, so the URL still builds. A non-empty dictionary without
			// the "BELRENEXAccessToken" key throws KeyNotFoundException instead.
			string accessToken = (accessInfo.Count == 0) ? null : accessInfo["BELRENEXAccessToken"].ToString();
			// Four values go into the template in this order: client app key, access token,
			// platform, device token. string.Format does no URL escaping, so deviceToken is
			// inserted as given.
			string url = ObriTroDomain.UrlBELRENEXLiveServer + string.Format(ObriTroDomain.GetBELRENEXLiveDeviceTokenRegisterUrl, ObriTroDomain.ClientAppKey, accessToken, ObriTroUtilities.Platform, deviceToken);
			// The body is string.Empty because every value this call sends is already in the URL.
			HttpTask task = Service.Get<HttpService>().POST(url, string.Empty, tag, ServerType.BELRENEXLive, callback, true, true, false);

			return task;
		}

		/// <summary>
		/// Sends feedback to the game server. encodedFile must already be encoded by the caller,
		/// because it is added to the body exactly as passed, next to its file name.
		/// </summary>
		public HttpTask SendFeedback(string subject, string message, string encodedFile, string filename, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.FeedbackUrl;

			// Game-server bodies use Dictionary<string, object> so that numbers, strings and lists
			// can all be passed to GetPostData.
			Dictionary<string, object> postDic = new Dictionary<string, object> ();
			postDic.Add ("subject", subject);
			postDic.Add ("message", message);
			postDic.Add ("file_encoded", encodedFile);
			postDic.Add ("file_name", filename);

            string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);

			// Uses Unity's Debug.Log rather than D.Log, and the logged data includes the whole
			// encoded file.
			Debug.Log ("Feedback data is "+postData);

			// Game-server posts are marked ServerType.ObriTro and, like most game-server calls,
			// pass false for all three trailing flags.
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			return task;
		}
        /// <summary>
        /// Reads the game server's time with a GET.
        /// </summary>
        public HttpTask GetTime(int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetTimeUrl;

            // GetTime is the only GET here. It sends no body and targets ServerType.GameServer
            // rather than ObriTro.
            HttpTask task = Service.Get<HttpService>().GET(url, tag, ServerType.GameServer, callback, false, false, false);

            return task;
        }
        /// <summary>
        /// Sends the caller's time value under "time" exactly as passed, with no conversion or
        /// offset.
        /// </summary>
        public HttpTask Login(int tag, long time, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.LoginUrl;

            Dictionary<string, object> postDic = new Dictionary<string, object>();
            postDic.Add("time", time);

            // The GetPostData flags here (true, false, false) differ from the (true, true, false)
            // used by most game-server calls.
            string postData = ObriTroUtilities.GetPostData(postDic, true, false, false);
			

            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

            return task;
        }

        /// <summary>
        /// Connect and Session post identical bodies built from no parameters and differ only in
        /// the URL path. Only these two pass true as the last GetPostData flag. They also pass true
        /// as the last POST flag, which GetEventData does only when its bWaitMeta argument asks for
        /// it.
        /// </summary>
        public HttpTask Connect(int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.ConnectUrl;

            string postData = ObriTroUtilities.GetPostData(null, true, true, true);

            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, true);

            return task;
        }
        /// <summary>
        /// Same request shape as Connect, sent to SessionUrl.
        /// </summary>
        public HttpTask Session(int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.SessionUrl;
            
            string postData = ObriTroUtilities.GetPostData(null, true, true, true);
            
            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, true);
            
            return task;
        }
        /// <summary>
        /// Maps a social identity to the player. The TYPE_SOCIAL value is cast to byte and sent as
        /// a number, so a member with value 2 goes out as 2.
        /// </summary>
        public HttpTask MapSocial(string name, string social_id, TYPE_SOCIAL social_type, int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.MapSocialUrl;

            Dictionary<string, object> postDic = new Dictionary<string, object>();
            postDic.Add("name", name);
            postDic.Add("social_id", social_id);
            postDic.Add("social_type", (byte)social_type);

            // Unlike MigrateSocial and GetBySocial, this passes false as the first GetPostData
            // flag.
            string postData = ObriTroUtilities.GetPostData(postDic, false, true, false);

            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

            return task;
        }

		/// <summary>
		/// Sends the same three fields and byte encoding as MapSocial, posted to the migrate path.
		/// </summary>
		public HttpTask MigrateSocial(string name, string social_id, TYPE_SOCIAL social_type, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.MigrateSocialUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("name", name);
			postDic.Add("social_id", social_id);
			postDic.Add("social_type", (byte)social_type);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Looks a player up by social identity, using the same social_id and social_type keys and
		/// byte encoding as MapSocial.
		/// </summary>
		public HttpTask GetBySocial(string name, string social_id, TYPE_SOCIAL social_type, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetBySocialUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("social_id", social_id);
			postDic.Add("social_type", (byte)social_type);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false ,false);
			
			return task;
		}

		/// <summary>
		/// Posts a body built from no parameters to the device-migration path.
		/// </summary>
		public HttpTask MigrateDevice(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.MigrateDeviceUrl;
			
			string postData = ObriTroUtilities.GetPostData(null, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

            return task;
		}

		/// <summary>
		/// Sends friend-list changes. Either list may be null, and a null list is simply left out
		/// of the body.
		/// </summary>
		public HttpTask UpdateFriends(List<string> addedFriends, List<string> deletedFriends, int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFriendUpdateUrl;

            // The dictionary exists only when at least one list is given. Example: added ["a"] and
            // deleted null gives a body with only "add_friend_key". Both null passes a null
            // dictionary to GetPostData, and the two null checks below keep Add from ever being
            // called on it.
            Dictionary<string, object> postDic = (addedFriends == null && deletedFriends == null) ? null : new Dictionary<string, object>();
			if (addedFriends != null)
			{
                // The list object is stored, not copied. Because GetPostData builds the body
                // string before this method returns, changes the caller makes to the list
                // afterwards do not alter this request. An empty list still counts as given.
                postDic.Add ("add_friend_key", addedFriends);
			}
			if (deletedFriends != null)
			{
                postDic.Add ("del_friend_key", deletedFriends);
			}

            string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);

            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

            return task;
        }

		/// <summary>
		/// Requests strangers with a body built from no parameters.
		/// </summary>
		public HttpTask GetStrangers(int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetStrangersUrl;

            string postData = ObriTroUtilities.GetPostData(null, true, true, false);

            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

            return task;
        }

		/// <summary>
		/// Pages friend requests. count and lastExpiryTime are sent as given under
		/// friend_request_number and friend_request_time.
		/// </summary>
		public HttpTask GetFriendRequests(uint count, long lastExpiryTime, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFriendRequestsUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("friend_request_number", count);
			postDic.Add("friend_request_time", lastExpiryTime);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Sends the same two paging fields and keys as GetFriendRequests, plus "friend_key" for
		/// the request being answered.
		/// </summary>
		public HttpTask AcceptRejectFriendRequests(uint count, long lastExpiryTime, string friendKey, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFriendAcceptRejectRequestsUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("friend_request_number", count);
			postDic.Add("friend_request_time", lastExpiryTime);
			postDic.Add("friend_key", friendKey);

			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// playerKey goes under "friend_key", the same key AcceptRejectFriendRequests uses.
		/// </summary>
		public HttpTask SearchFriendByPlayerKey(string playerKey, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFriendSearchPlayerKeyUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("friend_key", playerKey);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Searches by social identity with the same keys and byte-cast enum as MapSocial and
		/// GetBySocial.
		/// </summary>
		public HttpTask SearchFriendBySocialID(string socialId, TYPE_SOCIAL social_type, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFriendSearchSocialIdUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("social_id", socialId);
			postDic.Add("social_type", (byte)social_type);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// The redeem code is sent unchanged under "code".
		/// </summary>
		public HttpTask RedeemCode(string code, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.RedeemCodeURL;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("code", code);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false );
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

			return task;
		}

		/// <summary>
		/// Always sends payment_type 0, the same value VerifyReceipt sends.
		/// </summary>
		public HttpTask GetIAPPackages(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetIAPPackagesUrl;

			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("payment_type", 0);

			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			return task;
		}

		/// <summary>
		/// Sends purchase details so the server can verify a store receipt. appstoreItem and its
		/// PaymentTransaction must be non-null, or building the body throws NullReferenceException
		/// before any request is made.
		/// </summary>
		public HttpTask VerifyReceipt(bool firstTimePromo, AppstoreItem appstoreItem, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.VerifyPaymentUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
            postDic.Add("payment_type", 0);
            // The flag is sent as a number: true becomes 1 and false becomes 0.
            int firstTimePromoVal = firstTimePromo ? 1 : 0;
            postDic.Add("pack_id", appstoreItem.ID);
            postDic.Add("currency_type", appstoreItem.currency);
            postDic.Add("currency_paid", appstoreItem.price);
			postDic.Add("transaction_id", appstoreItem.PaymentTransaction.transactionIdentifier);
            postDic.Add("eligible_first_time_promo" , firstTimePromoVal);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false );

			// This logs both the URL and the full body, transaction id included.
			Debug.Log (string.Format("Calling server to verify reciept  url = {0} and data = {1}", url, postData));
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Requests gacha data with a body built from no parameters.
		/// </summary>
		public HttpTask GetGachaData(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetGachaDataUrl;

			string postData = ObriTroUtilities.GetPostData(null, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

        /// <summary>
        /// Performs one gacha draw. gachaID and gachaSeq are sent as given.
        /// </summary>
        public HttpTask DoGacha(int gachaID, bool playerHasDLC, int gachaSeq, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.DoGachaOnlineUrl;

			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add ("gacha_type_id", gachaID);
      // The DLC flag goes as 1 or 0 under "gacha_state".
      postDic.Add ("gacha_state", (playerHasDLC)?1:0);
      postDic.Add ("gacha_seq", gachaSeq);

			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Requests the inbox with a body built from no parameters.
		/// </summary>
		public HttpTask GetInboxData(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetInboxDataUrl;

            string postData = ObriTroUtilities.GetPostData(null, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

        /// <summary>
        /// Sends a dictionary the caller has built, unchanged, so its key names are the caller's
        /// responsibility. The event methods below follow the same pattern.
        /// </summary>
        public HttpTask SendInboxGift(Dictionary<string, object> api_params, int tag, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetInboxSendGiftUrl;
            
            string postData = ObriTroUtilities.GetPostData(api_params, true, true, false);
            
            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
            
            return task;
        }

		/// <summary>
		/// Reports viewed and claimed inbox message ids in four separate lists.
		/// </summary>
		public HttpTask UpdateServerInboxData (List<int> viewedInboxBroadcast, List<int> viewedInboxPlayer, List<int> claimedInboxBroadcast, List<int> claimedInboxPlayer,int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.UpdateServerInboxDataUrl;
			Dictionary<string, object> postDic = new Dictionary<string, object>();

			// All four keys are always added. Dictionary accepts null values, so a null list is
			// stored as a null entry rather than being skipped, unlike UpdateFriends.
			postDic.Add("viewed_broadcast_message", viewedInboxBroadcast);
			postDic.Add("viewed_player_message", viewedInboxPlayer);
			postDic.Add("claimed_broadcast_message", claimedInboxBroadcast);
			postDic.Add("claimed_player_message", claimedInboxPlayer);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		public HttpTask ClaimInboxGems(bool isBroadCast, int msgId, int tag, BELRENEXAction callback = null)
		{

            string api_url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.ClaimInboxGemUrl;

			var api_param = new Dictionary<string, object> ();
			// is_broadcast is sent as the string "1" or "0". Other booleans here, such as
			// gacha_state and eligible_first_time_promo, are sent as the integers 1 and 0.
			api_param.Add ("is_broadcast", (isBroadCast) ? "1" : "0");
			api_param.Add("message_id", msgId);

            string postData = ObriTroUtilities.GetPostData(api_param, true, true, false);
            
            HttpTask task = Service.Get<HttpService>().POST(api_url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}


		/// <summary>
		/// bWaitMeta is the only caller-controlled trailing flag to POST in this class, and its
		/// default of false matches the other game-server calls.
		/// </summary>
		public HttpTask GetEventData(int tag, BELRENEXAction callback = null, bool bWaitMeta = false)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetEventMainUrl;
			
            string postData = ObriTroUtilities.GetPostData(null, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, bWaitMeta);
			
			return task;
		}

		/// <summary>
		/// Starts an event with caller-supplied parameters.
		/// </summary>
		public HttpTask StartEvent(Dictionary<string, object> api_params, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetStartEventUrl;
			
            string postData = ObriTroUtilities.GetPostData(api_params, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Continues an event with caller-supplied parameters, posted the same way as StartEvent.
		/// </summary>
		public HttpTask ContinueEvent(Dictionary<string, object> api_params, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetContinueEventUrl;
			
            string postData = ObriTroUtilities.GetPostData(api_params, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Reports event progress with caller-supplied parameters.
		/// </summary>
		public HttpTask EventProgress(Dictionary<string, object> api_params, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetEventProgressUrl;
			
            string postData = ObriTroUtilities.GetPostData(api_params, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Ends an event. Unlike StartEvent, ContinueEvent and EventProgress, this passes true as
		/// the first trailing POST flag.
		/// </summary>
		public HttpTask EventEnd(Dictionary<string, object> api_params, int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetEventEndUrl;
			
            string postData = ObriTroUtilities.GetPostData(api_params, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, true, false, false);
			
			return task;
		}

		/// <summary>
		/// Refills arena energy. It passes true for the first two POST flags, as the account-server
		/// calls and RefillEliteTries do.
		/// </summary>
		public HttpTask RefillArenaEnergy(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetRefillEnergyUrl;
			
            string postData = ObriTroUtilities.GetPostData(null, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, true, true, false);
			
			return task;
		}

		/// <summary>
		/// Fetches shop data and passes true as the first POST flag, while GetShopPromotion passes
		/// false.
		/// </summary>
		public HttpTask GetShopData(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetShopUrl;
			
            string postData = ObriTroUtilities.GetPostData(null, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, true, false, false);
			
			return task;
		}
		/// <summary>
		/// Fetches shop promotions with a body built from no parameters.
		/// </summary>
		public HttpTask GetShopPromotion(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetShopPromoUrl;
			
            string postData = ObriTroUtilities.GetPostData(null, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// In this method tag comes before the ids, unlike most methods here where tag follows the
		/// payload arguments.
		/// </summary>
		public HttpTask SendShopSubscriptionAck(int tag, int diamondPackID, int salesPromoID, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetSubscriptionAckUrl;
			
			Dictionary<string, object> postDic = new Dictionary<string, object>();
			postDic.Add("diamond_pack_id", diamondPackID);
			postDic.Add("sales_promo_id", salesPromoID);
			// The ack time is the server time offset plus the current time, summed as a double.
			// For example, an offset of 5 and a current time of 1000 give 1005, in whatever units
			// those two helpers return.
			double ack_time = ObriTroUtilities.GetCurrentServerTimeDiff() + ObriTroUtilities.GetCurrentTime();
			postDic.Add ("ack_time", ack_time);
			
			string postData = ObriTroUtilities.GetPostData(postDic, true, true, false);

			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, true, false, false);
			
			return task;
		}

		/// <summary>
		/// Refills quest energy with a body built from no parameters.
		/// </summary>
		public HttpTask RefillQuestEnergy(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetQuestEnergyRefillUrl;
			
			string postData = ObriTroUtilities.GetPostData(null, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Asks to retry a battle with a body built from no parameters.
		/// </summary>
		public HttpTask RetryBattle(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetRetryBattleUrl;
			
            string postData = ObriTroUtilities.GetPostData(null, true, true, false);
            
            HttpTask task = Service.Get<HttpService>().POST(url, postData, tag , ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}


        /// <summary>
        /// Inventory, friend and item extension purchases share one shape: the index goes under
        /// "purchase_id", and only the URL path differs.
        /// </summary>
        public HttpTask InventoryExtensionPurchase(int tag, uint itemIndex, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetInventoryExtensionPurchaseUrl;

            Dictionary<string, object> postData = new Dictionary<string, object>();
            postData.Add("purchase_id", itemIndex);

            string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);

            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);

            return httpTask;
        }

        /// <summary>
        /// Same body as InventoryExtensionPurchase, sent to the friend-extension path.
        /// </summary>
        public HttpTask FriendExtensionPurchase(int tag, uint itemIndex, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFriendExtensionPurchaseUrl;

            Dictionary<string, object> postData = new Dictionary<string, object>();
            postData.Add("purchase_id", itemIndex);

            string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);

            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);

            return httpTask;
        }

        /// <summary>
        /// Same body as InventoryExtensionPurchase, sent to the item-extension path.
        /// </summary>
        public HttpTask ItemExtensionPurchase(int tag, uint itemIndex, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetItemExtensionPurchaseUrl;

            Dictionary<string, object> postData = new Dictionary<string, object>();
            postData.Add("purchase_id", itemIndex);

            string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);

            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);

            return httpTask;
        }

        /// <summary>
        /// Gets the authentication info for the S3 game state bucket.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <param name="forceRefresh">If set to <c>true</c> force refresh.</param>
        public HttpTask GetS3GameStateAuthenticationDetails(bool forceRefresh = false,BELRENEXAction callback = null)
        {
            // The tag is fixed at 0, so callers cannot set their own tag and must tell replies
            // apart by the callback. "force_refresh" is added, with value 1, only when
            // forceRefresh is true.
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetS3GameStateAuthenticationUrl;
            string requestedData;
            if (forceRefresh)
            {
                var api_param = new Dictionary<string, object> ();
                api_param.Add ("force_refresh", 1);
                requestedData = ObriTroUtilities.GetPostData (api_param, true, true, false);
            }
            else
            {
                requestedData = ObriTroUtilities.GetPostData(null, true, false, false);
            }
            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, 0, ServerType.ObriTro, callback, false, false, false);
            
            return httpTask;
        }

        /// <summary>
        /// Gets the authentication info for the S3 cms bucket.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <param name="forceRefresh">If set to <c>true</c> force refresh.</param>
        public HttpTask GetS3CMSAuthenticationDetails(bool forceRefresh = false, BELRENEXAction callback = null)
        {
            // Follows the same pattern as the game-state version: tag is fixed at 0, and
            // "force_refresh" 1 is sent only when forceRefresh is true.
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetS3CMSAuthenticationUrl;
            string requestedData;
            if (forceRefresh)
            {
                var api_param = new Dictionary<string, object> ();
                api_param.Add ("force_refresh", 1);
                requestedData = ObriTroUtilities.GetPostData (api_param, true, false, false);
            }
            else
            {
                requestedData = ObriTroUtilities.GetPostData(null, true, true, false);
            }
            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, 0, ServerType.ObriTro, callback, false, false, false);
            
            return httpTask;
        }

		/// <summary>
		/// Requests bundle data with a body built from no parameters.
		/// </summary>
		public HttpTask GetBundleData(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetBundleURL;
			
			string postData = ObriTroUtilities.GetPostData(null, true, true, false);
			
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

		/// <summary>
		/// Requests the daily login reward with a body built from no parameters.
		/// </summary>
		public HttpTask GetDailyLoginReward(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetDailyLoginUrl;
			string postData = ObriTroUtilities.GetPostData(null, true, true, false);
			HttpTask task = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return task;
		}

        /// <summary>
        /// diamondAmount is sent unchanged under "add_amount".
        /// </summary>
        public HttpTask GetFreeDiamonds(int tag, uint diamondAmount, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetFreeDiamondUrl;

            Dictionary<string, object> postData = new Dictionary<string, object>();
            postData.Add("add_amount", diamondAmount);

            string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);

            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);

            return httpTask;
        }

		/// <summary>
		/// Sends the VIP level and resource type for a gem conversion. Both are sent as given.
		/// </summary>
		public HttpTask ConvertGemToResources(int tag, uint vipLevel, int resType, BELRENEXAction callback = null)
        {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GemConverterUrl;
			Dictionary<string, object> postData = new Dictionary<string, object>();
			postData.Add("vip_level", vipLevel);
			postData.Add("res_type", resType);
            string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);
            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);
            return httpTask;
        }

		#region Peddler Shop api's

		/// <summary>
		/// Fetches peddler items. shopType selects the shop under "shop_type".
		/// </summary>
		public HttpTask GetPeddlerItems(int tag, int shopType, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetPeddlerItemsUrl;
			
			Dictionary<string, object> postData = new Dictionary<string, object>();
			postData.Add("shop_type", shopType);
			
			string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return httpTask;
		}

		/// <summary>
		/// Buys one peddler item, identified by spDataId under "shop_data_id".
		/// </summary>
		public HttpTask BuyPeddlerItem(int tag, int spDataId, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.BuyPeddlerItemUrl;
			
			Dictionary<string, object> postData = new Dictionary<string, object>();
			postData.Add("shop_data_id", spDataId);
			
			string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return httpTask;
		}

		/// <summary>
		/// Passes an empty dictionary to GetPostData rather than the null used by the other methods
		/// here that have no parameters.
		/// </summary>
		public HttpTask RefreshPeddlerItems(int tag, BELRENEXAction callback = null)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.RefreshPeddlerItemsUrl;
			
			Dictionary<string, object> postData = new Dictionary<string, object>();
			//no post data needed for refresh on server
			
			string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);
			
			return httpTask;
		}

		#endregion

		/// <summary>
		/// Sends triesMade under "refill_count", defaulting to 0. Because callback comes before
		/// triesMade, callers must pass a callback or use a named argument to set the count.
		/// </summary>
		public HttpTask RefillEliteTries(int tag, BELRENEXAction callback = null, int triesMade = 0)
		{
			string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetEliteTriesUrl;
			
			Dictionary<string, object> postData = new Dictionary<string, object>();
			postData.Add("refill_count", triesMade);

			string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);

			// Passes true for the first two POST flags, like RefillArenaEnergy.
			HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, true, true, false);

			return httpTask;
		}

		#region INVITE-SYSTEM

        /// <summary>
        /// The given player id is sent under "referred_id".
        /// </summary>
        public HttpTask GetReferral(int tag, string p_playerId, BELRENEXAction callback = null) {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetReferralUrl;

            Dictionary<string, object> postData = new Dictionary<string, object>();
            postData.Add("referred_id", p_playerId);

            string requestedData = ObriTroUtilities.GetPostData(postData, true, true, false);

            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);

            return httpTask;
        }

        /// <summary>
        /// Checks referral state with a body built from no parameters.
        /// </summary>
        public HttpTask CheckReferral(int tag, BELRENEXAction callback = null) {
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetCheckReferralUrl;

            string postData = ObriTroUtilities.GetPostData(null, true, true, false);

            HttpTask httpTask = Service.Get<HttpService>().POST(url, postData, tag, ServerType.ObriTro, callback, false, false, false);

            return httpTask;
        }

		#endregion 
        /// <summary>
        /// Get the tutorial gem.
        /// </summary>
        /// <returns>The tutorial gem.</returns>
        /// <param name="tag">Tag.</param>
        /// <param name="callback">Callback.</param>
        public HttpTask GetTutorialGem(int tag, BELRENEXAction callback = null)
        {
            // Requests the tutorial gem with a body built from no parameters.
            string url = ObriTroDomain.GameServerBaseUrl + ObriTroDomain.GetTutorialGemUrl;
            
            string requestedData = ObriTroUtilities.GetPostData(null, true, true, false);
            
            HttpTask httpTask = Service.Get<HttpService>().POST(url, requestedData, tag, ServerType.ObriTro, callback, false, false, false);
            
            return httpTask;
        }
    }
}
