/*
 * Holds server addresses as static strings: three settings that can change at runtime, and
 * constant path templates. Templates with numbered placeholders are meant for string.Format. Paths
 * without placeholders are used as they are.
 */
namespace ObriTro
{
	/// <summary>
	/// Server addresses. The base URLs are settings, empty until set (GameLoader.Configure empties
	/// GameServerBaseUrl); each template is appended to its base URL. Game-server templates carry a
	/// query string because HttpTask appends "&amp;GB_CHECKSUM=".
	/// </summary>
	public static class ObriTroDomain
	{
		/// <summary>
		/// This is a static field, not a const, so it can be set at runtime. Until it is set, a
		/// combined URL is only the path template.
		/// </summary>
		public static string GameServerBaseUrl = string.Empty;
		public static string UrlBELRENEXLiveServer = string.Empty;
		/// <summary>
		/// Fills {0} of GetBELRENEXLiveDeviceTokenRegisterUrl, and
		/// ObriTroUtilities.GetDeviceAndTokenParams sends it as client_key.
		/// </summary>
		public static string ClientAppKey = string.Empty;

		// account server: {0} network type, {1} delete client token (0/1)
		public const string BindToBELRENEXLiveForFacebookUrl = "/account/bind?network={0}&delete_token={1}";
		/// <summary>
		/// This template has no delete_token. For example, formatting it with
		/// ObriTroUtilities.GetNetwork(NetworkType.Facebook) gives
		/// "/account/bind?network=facebook", because GetNetwork lower-cases the enum name.
		/// </summary>
		public const string BindToBELRENEXLiveForNetworkUrl = "/account/bind?network={0}";
		/// <summary>
		/// These account paths take no placeholders, so any parameters have to be added by the
		/// caller.
		/// </summary>
		public const string ResetPasswordUrl = "/account/reset_password";
		public const string GuestLoginUrl = "/account/guest_login";
		public const string CheckGuestAccount = "/account/check_guest";
		public const string UpdateBELRENEXLiveUserInfo = "/account/update_info";
		// {0} client app key, {1} access token, {2} platform, {3} device token
		public const string GetBELRENEXLiveDeviceTokenRegisterUrl = "/device/register?client_key={0}&access_token={1}&platform={2}&device_token={3}";

		// game server
		public const string GetTimeUrl = "/time";
		/// <summary>
		/// Because the query already starts with v=1, the checksum joins with '&amp;': the request
		/// ends in "/login?v=1&amp;GB_CHECKSUM=" followed by the checksum.
		/// </summary>
		public const string LoginUrl = "/login?v=1";
		public const string ConnectUrl = "/connect?v=1";
		public const string SessionUrl = "/session?v=1";
		public const string MapSocialUrl = "/social/map?v=1";
		public const string MigrateSocialUrl = "/social/migrate?v=1";
		public const string GetBySocialUrl = "/social/get?v=1";
		public const string MigrateDeviceUrl = "/device/migrate?v=1";
		public const string FeedbackUrl = "/feedback?v=1";
		public const string GetFriendUpdateUrl = "/friend/update?v=1";
		public const string GetStrangersUrl = "/friend/strangers?v=1";
		public const string GetFriendRequestsUrl = "/friend/requests?v=1";
		public const string GetFriendAcceptRejectRequestsUrl = "/friend/accept_reject?v=1";
		public const string GetFriendSearchPlayerKeyUrl = "/friend/search_key?v=1";
		public const string GetFriendSearchSocialIdUrl = "/friend/search_social?v=1";
		/// <summary>
		/// Like every path from LoginUrl on, this one is fixed, so request-specific data cannot be
		/// placed in the URL by formatting.
		/// </summary>
		public const string RedeemCodeURL = "/redeem?v=1";
		public const string GetIAPPackagesUrl = "/iap/packages?v=1";
		public const string VerifyPaymentUrl = "/iap/verify?v=1";
		public const string GetGachaDataUrl = "/gacha/data?v=1";
		public const string DoGachaOnlineUrl = "/gacha/do?v=1";
		public const string GetInboxDataUrl = "/inbox/data?v=1";
		public const string GetInboxSendGiftUrl = "/inbox/send_gift?v=1";
		public const string UpdateServerInboxDataUrl = "/inbox/update?v=1";
		public const string ClaimInboxGemUrl = "/inbox/claim?v=1";
		public const string GetEventMainUrl = "/event/main?v=1";
		public const string GetStartEventUrl = "/event/start?v=1";
		public const string GetContinueEventUrl = "/event/continue?v=1";
		public const string GetEventProgressUrl = "/event/progress?v=1";
		public const string GetEventEndUrl = "/event/end?v=1";
		public const string GetRefillEnergyUrl = "/arena/refill_energy?v=1";
		public const string GetShopUrl = "/shop/data?v=1";
		public const string GetShopPromoUrl = "/shop/promo?v=1";
		public const string GetSubscriptionAckUrl = "/shop/subscription_ack?v=1";
		public const string GetQuestEnergyRefillUrl = "/quest/refill_energy?v=1";
		public const string GetRetryBattleUrl = "/battle/retry?v=1";
		public const string GetInventoryExtensionPurchaseUrl = "/purchase/inventory_extension?v=1";
		public const string GetFriendExtensionPurchaseUrl = "/purchase/friend_extension?v=1";
		public const string GetItemExtensionPurchaseUrl = "/purchase/item_extension?v=1";
		/// <summary>
		/// The two S3 paths differ only in their last segment: game_state_auth and cms_auth.
		/// </summary>
		public const string GetS3GameStateAuthenticationUrl = "/s3/game_state_auth?v=1";
		public const string GetS3CMSAuthenticationUrl = "/s3/cms_auth?v=1";
		public const string GetBundleURL = "/bundle?v=1";
		public const string GetDailyLoginUrl = "/daily_login?v=1";
		public const string GetFreeDiamondUrl = "/free_diamond?v=1";
		public const string GemConverterUrl = "/gem_converter?v=1";
		public const string GetPeddlerItemsUrl = "/peddler/items?v=1";
		public const string BuyPeddlerItemUrl = "/peddler/buy?v=1";
		public const string RefreshPeddlerItemsUrl = "/peddler/refresh?v=1";
		public const string GetEliteTriesUrl = "/elite/refill_tries?v=1";
		public const string GetReferralUrl = "/referral/get?v=1";
		public const string GetCheckReferralUrl = "/referral/check?v=1";
		/// <summary>
		/// Last of the fixed game-server paths. Each is appended to GameServerBaseUrl as it is.
		/// </summary>
		public const string GetTutorialGemUrl = "/tutorial_gem?v=1";
	}
}
