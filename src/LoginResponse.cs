/*
 * Plain fields of a login reply: identity and session keys, profile level and experience, social
 * link, currencies split into free and purchased, and VIP rank.
 */
using ObriTro;
public sealed class LoginResponse {
	public string server_identifier;
	public int last_login;

	public uint account_type;
	public byte language;
	public string player_key;
	public string player_token;
	public string session_token;
	
	public string name;
	public int level;
	public int exp;

	public string social_id;
	public TYPE_SOCIAL social_type;
	public int primary_currency;
	public int vip_rank;
		
	public uint seq_spending_transaction;

	
	public int primary_currency_free;
	public int primary_currency_purchased;

	public int erc;
	public int erl;
	public double nrt;
	public int reset_data;

	public string referred_id;
}
