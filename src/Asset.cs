/*
 * Loads Unity asset bundles over WWW, from the streaming-assets folder or a local cache folder, in
 * a coroutine started as soon as an Asset or AssetGroup is constructed. The constructor turns an
 * AssetKey into a file URL. LoadAssetCoroutine then fills either the bundle's main asset or a
 * name-to-object map and sets m_done. Callers yield on UntilDone, which polls m_done, and then
 * read Value or Values; Unload releases the bundle and empties the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ObriTro;

public sealed class AssetKey
{
	public AssetKey(string filePath, string fileName)
	{
		FilePath = filePath;
		FileName = fileName;
	}

	public string FilePath {get; private set;}

	public string FileName {get; private set;}


	/// <summary>
	/// Joins path and name with no separator and no normalization, so ("Theme", "x") and ("Theme/",
	/// "x") give different keys even though Asset builds the same URL for both.
	/// </summary>
	public string GetKey()
	{
		return FilePath + FileName;
	}

}

public sealed class Asset
{
	public Asset(AssetKey assetKey, bool fromStreamingAsset, List<string> specificAssets, BELRENEXAction callback = null)
	{
		string FilePath = assetKey.FilePath;
		string FileName = assetKey.FileName;
		// Adds a trailing slash unless the path is empty, so "Theme" becomes "Theme/" and "" stays
		// empty.
		if (FilePath != string.Empty && FilePath[FilePath.Length - 1] != '/')
		{
			FilePath += "/";
		}

		string url = string.Empty;

		if (fromStreamingAsset)
		{
            url = "file:///" + Application.streamingAssetsPath + "/" + FilePath;
		}

		else
		{
			url = CacheFolder + FilePath;
		}

		// The extension is added only when the name doesn't already contain it, so "Theme_0"
		// becomes "Theme_0.assetbundle".
		if(!FileName.Contains(m_extension)){
			FileName += m_extension;
		}
		Task.Create(LoadAssetCoroutine(url + FileName, specificAssets));
	}

	public Coroutine UntilDone
	{
		get
		{
			// m_done is set on failure as well as on success, so once this finishes callers must
			// check Value or Values for null.
			return Task.Create(Loading()).UntilDone;
		}
	}

	public UnityEngine.Object Value
	{
		get
		{
			return m_value;
		}
	}

	public Dictionary<string, UnityEngine.Object> Values
	{
		get
		{
			return m_values;
		}
	}

	private string CacheFolder
	{
		get 
		{ 
			return "file:///" + LocalPath.TempPath;
		}
	}

	public void Unload()
	{
		if (m_www != null && m_www.assetBundle != null)
		{
			// Unload(false) frees the bundle's data but keeps objects already loaded from it.
			// Clearing m_values also empties the dictionary that Values handed out.
			m_www.assetBundle.Unload(false);
			m_www.Dispose();
			m_www = null;
		}
		
		m_value = null;
		if(m_values != null)
		{
			m_values.Clear();
		}
		
		m_done = false;
	}

	private IEnumerator Loading()
	{
		while (!m_done)
		{
			yield return null;
		}
	}
	
	private IEnumerator LoadAssetCoroutine(string url, List<string> specificAssets)
	{
		m_www = new WWW (url);
		yield return m_www;
		
		if (string.IsNullOrEmpty (m_www.error)) {
			D.Log ("Load asset successfully from " + url + "!");
			
			// Without a name list only the main asset is taken and Values stays null. With a list,
			// names the bundle lacks are logged and skipped, and a name listed twice makes
			// Dictionary.Add throw.
			if(specificAssets == null)
			{
				m_value = m_www.assetBundle.mainAsset;
			}

			else
			{
				m_values = new Dictionary<string, UnityEngine.Object>();
				foreach(string asset in specificAssets)
				{
					if(m_www.assetBundle.Contains(asset))
					{
						m_values.Add(asset, m_www.assetBundle.LoadAsset(asset));
					}

					else
					{
						D.Warn("You are trying to load assets that not in the bundle: " + asset);
					}
				}
			}

			m_done = true;
		}
		
		else 
		{
			D.Error("Load asset failed from " + url + "--->" + m_www.error);
			// Erase the data, will load intrinsic data
			m_done = true;
			m_value = null;
			m_www.Dispose();
			m_www = null;
		}
	}
	
	Dictionary<string, UnityEngine.Object> m_values;
	private UnityEngine.Object m_value;
	private bool m_done;
	private WWW m_www;
	private string m_extension = ".assetbundle";
}

public sealed class AssetGroup
{
	public AssetGroup(AssetKey assetKey, List<string> keys, bool initialAsset = true, BELRENEXAction callback = null)
	{
		string FilePath = assetKey.FilePath;
		string FileName = assetKey.FileName;
		if (FilePath != string.Empty && FilePath[FilePath.Length - 1] != '/')
		{
			FilePath += "/";
		}
		string url = string.Empty;
		if (initialAsset)
		{
            url = "file:///" + Application.streamingAssetsPath + "/" + FilePath;
		}
		else
		{
			url = CacheFolder + FilePath;
		}
		
		// Unlike Asset, initialAsset true selects streaming assets, and the extension is appended
		// unconditionally.
		string postFix = FileName + m_extension; 
		Task.Create(LoadAssetCoroutine(url + postFix, keys));
	}

	public Coroutine UntilDone
	{
		get
		{
			return Task.Create(Loading()).UntilDone;
		}
	}

	public Dictionary<string, UnityEngine.Object> Values
	{
		get
		{
			return m_assetsMap;
		}
	}

	private string CacheFolder
	{
		get 
		{ 
			return "file:///" + LocalPath.TempPath;
		}
	}

	public void Unload()
	{
		if (m_www != null)
		{
			m_www.assetBundle.Unload(false);
			m_www.Dispose();
			m_www = null;
		}
		
		if(m_assetsMap != null)
		{
			m_assetsMap.Clear();
		}
		
		m_done = false;
	}

	private IEnumerator Loading()
	{
		while (!m_done)
		{
			yield return null;
		}
	}
	
	private IEnumerator LoadAssetCoroutine(string url, List<string> keys)
	{
		m_www = new WWW (url);
		yield return m_www;
		
		if (string.IsNullOrEmpty (m_www.error)) {
			D.Log ("Load asset successfully from " + url + "!");
			
			try
			{
				m_assetsMap = new Dictionary<string, UnityEngine.Object>();
				foreach(string key in keys)
				{
					if(m_www.assetBundle.Contains(key))
					{
						m_assetsMap.Add(key, m_www.assetBundle.LoadAsset(key));
					}

					else
					{
						D.Warn("You are trying to load assets that not in the bundle: " + key);
					}
				}
				
				// Empties the caller's list after a successful load; AssetService passes a copy so
				// its key template survives.
				keys.Clear();
			}

			catch(Exception ex)
			{
				// On any exception the map becomes null, yet m_done is still set below so waiters
				// are released.
				D.Error("Load asset failed from " + url + "! " + ex.Message);
				m_assetsMap = null;
				m_www.Dispose();
				m_www = null;
			}

			m_done = true;
		}
		
		else 
		{
			//Erase the data, will load intrinsic data
			m_done = true;
			
			D.Error("Load asset failed from " + url + "!" + m_www.error);
			
			m_www.Dispose();
			m_www = null;
		}
	}

	Dictionary<string, UnityEngine.Object> m_assetsMap;
	private bool m_done;
	private WWW m_www;
	private string m_extension = ".assetbundle";
}
