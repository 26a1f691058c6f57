/*
 * Base meta manager whose virtual defaults report nothing to update, no load task and meta already
 * loaded, so GameLoader's CheckGameLoaded passes unless a subclass overrides IsMetaDataLoaded. The
 * two static events are shared by every instance; InformMetaFetched is what makes subscribed
 * StateObject instances drop their meta reference.
 */
using UnityEngine;
using System.Collections.Generic;
using Zero;

namespace ObriTro
{
	public class MetaManager
	{

		public delegate void RefreshMeta();
		
		public static event RefreshMeta OnMetaReFetched;

		public delegate void MetaUpdated();
		
		public static event MetaUpdated OnMetaUpdated;

		public virtual bool UpdateData(MetaManager mgr)
		{
			return false;
		}

		// load data from platform code
		public virtual Task LoadFromDisk()
		{
			return null;
		}

		public virtual void FromDict(DictionaryExtended info)
		{
			
		}

		public virtual Dictionary<string, string> GetLocalMetaHash()
		{
			return null;
		}
		
		public virtual MBaseObject GetMetaObject(long objId, string tableName)
		{
			return null;
		}
		
		public virtual bool IsMetaDataLoaded()
		{
			return true;
		}
		
		public void InformMetaFetched()
		{
			if(OnMetaReFetched != null)
				OnMetaReFetched();
		}
		
		public void InformMetaUpdated()
		{
			if(OnMetaUpdated != null)
				OnMetaUpdated();
		}
	}

}
