/*
 * Request fields linking a player name to a social id and type.
 */
using ObriTro;
public sealed class MapSocialRequest {
	public  string name;
	public  string social_id;
	public  TYPE_SOCIAL social_type;
}
