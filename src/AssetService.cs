/*
 * Loads and releases asset-bundle and Resources content. LoadFromBundle caches one Asset per
 * AssetKey string in m_assetsMap, so repeated requests share one download. Every cached Asset is
 * unloaded whenever SceneService raises OnPostSceneLoaded. Theme content goes through
 * LoadGameAssets as a single AssetGroup built from m_gameKeys plus per-category names from
 * LoadSoundDLCListMapping, which must run first. That group stays outside the cache, and only
 * UnLoadGameAssets releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObriTro;
using UnityExtensions;

public class AssetService : CSingleton
{
	public Dictionary<int, Dictionary<string, UnityEngine.Object>> LobbyAssets {
		get;private set;
	}

	public Dictionary<string, UnityEngine.Object> GameAssets {
		get;private set;
	}

	public Dictionary<string, UnityEngine.Object> PaytableAssets {
		get;private set;
	}

	public Dictionary<string, UnityEngine.Object> AchievementAsset {
		get;private set;
	}

	public AssetService()
	{
		m_assetsMap = new Dictionary<string, Asset>();
		
		List<string> assets = new List<string>();
		assets.Add("bonus_icon");
		assets.Add("doublepay_icon");
		assets.Add("freespin_icon");
		assets.Add("wild_icon");
		assets.Add("win_icon");
		assets.Add("scatter_icon");
		assets.Add("game_poster");
		assets.Add("game_title");
		
		m_lobbyKeys = assets;

		assets = new List<string>();
		assets.Add("ThemeAtlas");
		
		m_AchievementKeys = assets;

		assets = new List<string>();
		assets.Add("paytable_header");
		assets.Add("paytable1");
		assets.Add("paytable2");
		assets.Add("paytable3");
		assets.Add("paytable4");
		assets.Add("paytable5");
		assets.Add("paytable6");
		
		m_payTableKeys = assets;

		// Names looked up in the theme bundle; several equal values in Sound, such as Intro,
		// Wheels_Stop and FreeSpin_01 to FreeSpin_05.
		assets = new List<string>();
		assets.Add("reel_bg");
		assets.Add("Theme_Atlas");
		assets.Add("background1");
		assets.Add("background2");
		assets.Add("background3");
		assets.Add("MiniGame");
		assets.Add("Transition");
		assets.Add("header_image");
		assets.Add("tutorial");
		assets.Add("tutorial_addition");
		assets.Add("result");
		
		assets.Add("MiniGame1");
		assets.Add("Transition1");
		assets.Add("header_image1");
		assets.Add("tutorial1");
		assets.Add("tutorial_addition1");
		assets.Add("result1");
		
		assets.Add("FreeSpin_01");
		assets.Add("FreeSpin_02");
		assets.Add("FreeSpin_03");
		assets.Add("FreeSpin_04");
		assets.Add("FreeSpin_05");
		assets.Add("FreeSpin_Strike");

		assets.Add("Intro");
		assets.Add("Wheels_Stop");
		assets.Add("Win_Big");
		assets.Add("Win_Medium");
		assets.Add("Win_Small");

		
		// win animation
		assets.Add("winanimation");
		assets.Add("winanimation_FX");


		// reel animations
		assets.Add("Reel_Animation");
		assets.Add("Reel_AnimationFX");
		m_gameKeys = assets;
	}

	private void Awake()
	{
		LobbyAssets = new Dictionary<int, Dictionary<string, UnityEngine.Object>>();
		GameAssets = new Dictionary<string, UnityEngine.Object>();
		PaytableAssets = new Dictionary<string, UnityEngine.Object>();
	}

	private void OnEnable()
	{
		// Each scene change discards every Asset cached by LoadFromBundle; OnDisable detaches the
		// handler again.
		SceneService.OnPostSceneLoaded += UnLoadAllAssets;
	}

	private void OnDisable()
	{
		SceneService.OnPostSceneLoaded -= UnLoadAllAssets;
	}

	private void Update()
	{
		if (Time.frameCount % 30 == 0)
		{
		}
	}

	public UnityEngine.Object LoadFromResource(string filePath, string fileName)
	{
		if (filePath != string.Empty && filePath[filePath.Length - 1] != '/')
		{
			filePath += "/";
		}

		// Resources.Load takes a path relative to a Resources folder, without extension, and
		// returns null when nothing matches.
		return Resources.Load(filePath + fileName);
	}

	public Asset LoadFromBundle(string filePath, string fileName, bool fromStreamingAsset = false, List<string> specificAssets = null)
	{
		AssetKey assetKey = new AssetKey (filePath, fileName);
		return LoadFromBundle (assetKey, fromStreamingAsset, specificAssets);
	}

	public Asset LoadFromBundle (AssetKey assetKey, bool fromStreamingAsset = false, List<string> specificAssets = null)
	{
		// A cache hit returns the existing Asset even when fromStreamingAsset or specificAssets
		// differ, so the first request's options win.
		if (m_assetsMap.ContainsKey(assetKey.GetKey()))
		{
			return m_assetsMap[assetKey.GetKey()];
		}
		
		Asset asset = new Asset(assetKey, fromStreamingAsset, specificAssets);
		m_assetsMap.Add (assetKey.GetKey(), asset);
		
		return asset;
	}

	public Texture GetAchievementGeneralTheme()
	{
		return LoadFromResource("Achievement", "general_poster") as Texture;
	}

	public IEnumerator LoadGameAssets()
	{
		int assetId = 0;
		// Always load the default one
		bool loadFromStreaming = false;
		// Copied because AssetGroup clears the list it receives.
		List<string> keys = new List<string>(m_gameKeys);
        // m_gameSpecificKeyMap is null until LoadSoundDLCListMapping runs, so calling this first
        // throws.
        if (m_gameSpecificKeyMap.ContainsKey(assetId))
		{
			// add theme dependent(ID) keys
			keys.AddRange(m_gameSpecificKeyMap[assetId]);
		}
		m_gameGroup = new AssetGroup(new AssetKey("Theme", string.Format("Theme_{0}", assetId)), 
		                               keys, loadFromStreaming);

		yield return m_gameGroup.UntilDone;
		
		// This is the group's own dictionary, not a copy. It is null if the load failed, and
		// UnLoadGameAssets empties it in place.
		GameAssets = m_gameGroup.Values;
		
		D.Log("Finish loading game assets");
	}

	public void UnLoadLobbyAssets()
	{
		// Only empties the dictionary; no bundle is unloaded.
		LobbyAssets.Clear();

		D.Log("Finish unloading lobby assets");
	}

	public void UnLoadGameAssets()
	{
		if(m_gameGroup != null)
		{
			m_gameGroup.Unload();
		}

		m_gameGroup = null;

		D.Log("Finish unloading game assets");
	}

	public void UnLoadAchievementAssets()
	{
		if(AchievementAsset != null)
		{
			AchievementAsset.Clear();

			D.Log("Finish unloading achievement assets");
		}

	}

	public void UnLoadPayTableAssets()
	{
		PaytableAssets.Clear();

		D.Log("Finish unloading paytable assets");
	}

	public void UnLoadFromBundle(string filePath, string fileName)
	{
		AssetKey assetKey = new AssetKey (filePath, fileName);
		UnLoadFromBundle (assetKey);
	}

	public void UnLoadFromBundle(AssetKey assetKey)
	{
		// The key must come from the same path and name strings used at load time, trailing slash
		// included; otherwise only a warning is logged.
		if (m_assetsMap.ContainsKey(assetKey.GetKey()))
		{
			Asset asset = m_assetsMap[assetKey.GetKey()];
			asset.Unload();
			
			m_assetsMap.Remove(assetKey.GetKey());
		}
		
		else
		{
			D.Warn("You try unload an asset that doesn't exist or has been unloaded already!");
		}
	}

	public void UnloadUnusedAssetsFromResource()
	{
		Resources.UnloadUnusedAssets();
		// The second Collect reclaims objects whose finalizers ran during
		// WaitForPendingFinalizers.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	public void LoadSoundDLCListMapping(TextAsset dlcSoundList)
	{
		m_gameSpecificKeyMap = new Dictionary<int, List<string>>();
		List<List<string>> tokens = dlcSoundList.text.Parse();
		// Starts at index 1, so the first parsed row is skipped, and each later row needs a name
		// followed by a category. A category that fails to parse or is 0 is ignored; a row
		// "Intro_B","2" appends Intro_B under 2. Each call replaces the whole map.
		for(int i=1; i<tokens.Count;i++)
		{
			int category = 0;
			string key = tokens[i][0];
			int.TryParse(tokens[i][1], out category);
            if (category != 0)
			{
				if(m_gameSpecificKeyMap.ContainsKey(category))
				{
	                m_gameSpecificKeyMap[category].Add(key);
				}
				else
				{
					List<string> newKeys = new List<string>();
					newKeys.Add(key);
	                m_gameSpecificKeyMap.Add(category, newKeys);
				}
			}
		}
	}

	private void UnLoadAllAssets(params object[] param)
	{
		// Keys are copied first because removing entries while enumerating Keys throws.
		// m_gameGroup is not in this map and stays loaded.
		List<string> keys = m_assetsMap.Keys.ToList();
		foreach( string key in keys)
		{
			m_assetsMap[key].Unload();
			
			m_assetsMap.Remove(key);
		}
	}

	Dictionary<string, Asset> m_assetsMap;

	List<string> m_lobbyKeys;

	List<string> m_AchievementKeys;

	List<string> m_payTableKeys;

	List<string> m_gameKeys;
	
	Dictionary<int,List<string>> m_gameSpecificKeyMap;

	AssetGroup m_gameGroup;
}
