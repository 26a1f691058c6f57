/// <summary>
/// Temporary storage credential fields: keys, session token, region, bucket, save path and expiry
/// time.
/// </summary>
public sealed class S3CredentialsResponse{
	public string access_key;
	public string secret_key;
	public string session_token;
	public string region;
	public string bucket_name;
	public string save_path;
	public long expire_time;
}
