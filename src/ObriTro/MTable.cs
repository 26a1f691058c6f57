/*
 * MTable is the untyped face of one meta table, and MetaTable<T> stores its records as T objects
 * keyed by id text. FromDict builds each record through T's parameterless constructor and
 * T.FromDict, ToDict reverses it, and getObject finds a record by turning a numeric id into that
 * key.
 */
using System.Collections.Generic;

namespace ObriTro
{
	public abstract class MTable
	{
		public string key;
		
		public abstract MBaseObject getObject(long objId);
		
		public abstract void FromDict(DictionaryExtended info);
			
		public abstract Dictionary<string, object> ToDict();
		
	}
	//T is of type msticker or something for each meta table should be represented as below....
	public class MetaTable<T> : MTable where T : MBaseObject, new()
	{
		public Dictionary<string, T> data;
		
		public MetaTable()
		{
		}
		
		public MetaTable(Dictionary<string, object> dictionary)
			: this(new DictionaryExtended(dictionary))
		{
		}
		
		public MetaTable(DictionaryExtended info)
		{
			FromDict(info);
		}
		
		public override void FromDict(DictionaryExtended info)
		{
			// Without a "data" entry the current data is kept, which stays null for a new table.
			Dictionary<string, object> inner = info.Get<Dictionary<string, object>>("data");
			if (inner != null)
			{
				data = new Dictionary<string, T>();
				foreach (KeyValuePair<string, object> p in inner)
				{
					T obj = new T();
					obj.FromDict(new DictionaryExtended(p.Value as Dictionary<string, object>));
					data.Add(p.Key, obj);
				}
			}
			
			key = info.Get<string>("key");
		}
		
		public override Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			if (data != null)
			{
				Dictionary<string, object> inner = new Dictionary<string, object>();
				foreach (KeyValuePair<string, T> p in data)
				{
					inner.Add(p.Key, p.Value.ToDict());
				}
				
				dict.Add("data", inner);
			}
			
			// "key" is always written, even when null.
			dict.Add("key", key);
			return dict;
		}
		
		public override MBaseObject getObject(long objId)
		{
			// An id of 42 is looked up as "42"; data must already be filled by FromDict.
			string key = objId.ToString();
			if(data.ContainsKey(key))
				return data[key];
			
			return null;
		}
		
		public void print()
		{
			foreach(KeyValuePair<string, T> kvp in data)
			{
			}
		}
	}
}
