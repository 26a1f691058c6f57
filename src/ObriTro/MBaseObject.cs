/*
 * Base for meta records that pairs a numeric _id with an optional two-level asset map (outer key
 * to inner key to string value). FromDict and ToDict convert to and from the dictionaries
 * MetaTable hands each record, and the asset lookups return null or 0 when a key is missing.
 * Subclasses supply getTableName and may override the list hooks, whose defaults return null.
 */
using System;
using System.Collections.Generic;

namespace ObriTro
{
	public abstract class MBaseObject
	{
		public uint _id;
		public Dictionary<string, Dictionary<string, string>> _assets;
		
		public MBaseObject(Dictionary<string, object> dictionary)
			: this(new DictionaryExtended(dictionary))
		{

		}
		
		/// <summary>
		/// FromDict is virtual, so a subclass override runs here before the subclass constructor
		/// body.
		/// </summary>
		public MBaseObject(DictionaryExtended info)
		{
			FromDict(info);
		}

		public MBaseObject()
		{
		}
		
		public virtual Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("_id", _id);
			if (_assets != null)
			{
				dict.Add("_assets", _assets);
			}
			
			return dict;
		}

		public abstract string getTableName();
		
		public virtual void FromDict(DictionaryExtended info)
		{
			// Convert.ToUInt32 maps a null value to 0.
			_id = Convert.ToUInt32(info.Get<object>("_id"));
			Dictionary<string, object> assets = info.Get<Dictionary<string, object>>("_assets");
			if (assets != null)
			{
				_assets = new Dictionary<string, Dictionary<string, string>>();
				foreach (KeyValuePair<string, object> p in assets)
				{
					// Entries whose value is null are skipped; each kept inner value is stored as
					// its ToString text.
					Dictionary<string, object> inner = (Dictionary<string, object>) p.Value;
					if (inner != null)
					{
						Dictionary<string, string> values = new Dictionary<string, string>();
						foreach(KeyValuePair<string,object> pp in inner)
						{
							values.Add(pp.Key, pp.Value.ToString());
						}
						
						_assets.Add(p.Key, values);
					}
				}
			}
		}
		
		public uint ID
		{
			get{ return _id;}
		}
		
		public Dictionary<string, string> GetDictionaryForKey(string key)
		{
			if (_assets != null && _assets.ContainsKey(key))
			{
				return _assets[key];
			}
			
			return null;
		}


		public string GetAssetNameForKey(string key, string innerKey)
		{
			Dictionary<string, string> innerDict = GetDictionaryForKey(key);
			if (innerDict != null)
			{
				string name = null;
				if (innerDict.TryGetValue(innerKey, out name))
				{
					return name;
				}
			}
			
			return null;
		}
		
		public int GetAssetVersionForKey(string key, string deviceKey)
		{
			Dictionary<string, string> dict = GetDictionaryForKey(key);
			if (dict != null)
			{
				string version = null;
				if (dict.TryGetValue(deviceKey, out version))
				{
					// Versions are stored as text, so "3" returns 3; a missing key or device key
					// returns 0 below.
					return Convert.ToInt32(version);
				}
			}
			
			return 0;
		}
		
		public virtual Dictionary<string, Dictionary<string, int>> GetResourceListAndVersions()
		{
			return null;
		}
		
		public virtual Dictionary<string, string> GetAssetSubPath()
		{
			return null;
		}
		
		public virtual List<MBaseObject> GetAllMetaObjects()
		{
			return null;
		}
	}
}
