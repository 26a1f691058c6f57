/*
 * Base for saved state records with a uint _id and a protected meta reference that RefreshMeta
 * clears when MetaManager reports refetched meta.
 */
using System;
using System.Collections.Generic;

namespace ObriTro
{
	public abstract class StateObject
	{
		public uint _id;
		protected MBaseObject _ref;

		public StateObject(Dictionary<string, object> dictionary)
			: this(new DictionaryExtended(dictionary))
		{

		}
		
		public StateObject(DictionaryExtended info)
		{
			FromDict(info);
		}
		
		/// <summary>
		/// Only this constructor subscribes to OnMetaReFetched; the dictionary constructors do not
		/// chain to it.
		/// </summary>
		public StateObject()
		{
			_ref = null;
			MetaManager.OnMetaReFetched += RefreshMeta;
		}
		
		
		public uint ID
		{
			get{ return _id;}
			set{ _id = value;}
		}
		
		public virtual void RefreshMeta()
		{
			_ref = null;
		}
		
		public virtual Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("_id", _id);
			
			return dict;
		}

		public abstract string GetFileName();
		
		public virtual void FromDict(DictionaryExtended info)
		{
			_id = Convert.ToUInt32(info.Get<object>("_id"));
		}
	}
	
}
