/*
 * Builds the common parameter set sent with requests. It includes device id and type, language,
 * publisher, account type, client version and a fresh client time, plus player and server fields
 * when they are set. The constructor fills the device fields from Unity and the native binding.
 * Callers set the remaining public fields before calling toDictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using ObriTro;

public sealed class GB_DEFAULT {
	private double client_time;
	private string device_token;
	public byte device_type;
	public byte language;
	public string player_key;
	public string server_identifier;
	public string publisher_id;
	public string account_type;
	public string client_version;
	public GB_DEFAULT()
	{		
		device_token = SystemInfo.deviceUniqueIdentifier;
		device_type = (byte)Device_Type.GooglePlay;
		client_version = UtilityBinding.getBundleVersion();
		
	}
	
	public Dictionary<string,object> toDictionary(bool config)
	{
		Dictionary<string,object> data = new Dictionary<string,object>();
		
		data.Add("device_type",device_type);
		data.Add("language",language);
		data.Add("device_token",device_token);
		// The time is taken fresh on every call, so each dictionary carries the moment it was
		// built.
		data.Add("client_time",ObriTroUtilities.CurrentTimeStamp());		
		data.Add("publisher_id",publisher_id);
		data.Add("account_type",account_type);
		data.Add("client_version",client_version);

		// The session token is fetched from the binding only when a player key exists; with a null
		// key neither entry is sent.
		if(player_key!=null) {
			data.Add("player_key",player_key);
			data.Add("session_token",UtilityBinding.getSessionToken(player_key));
		}
		
		if(server_identifier!=null)
			data.Add("server_identifier",server_identifier);
		
		// With config true, the game_configs flag is sent as the string "1".
		if(config)
			data.Add("game_configs","1");
		
		
		
		return data;
	}
	
	/// <summary>
	/// Copies only device token, device type, publisher and client version; language, keys, server
	/// and account type keep their current values.
	/// </summary>
	public void SetClientValues(GB_DEFAULT gbDefault)
	{
		device_token = gbDefault.device_token; 
		device_type = gbDefault.device_type; 
		publisher_id = gbDefault.publisher_id; 	
		client_version = gbDefault.client_version; 	
	}
	
}
