/*
 * Loads and caches sound clips for battles. Each generate method makes sure its target pool
 * exists, then turns a name-to-path map into coroutine tasks that each load one clip with
 * Resources.LoadAsync and store it under its name; the tasks are handed to
 * GameUtility.generateParallelTaskList along with m_parallelLoadingCnt. The getters read the
 * battle or terrain pool and return null until a clip is stored or after clearBattleSoundAsset
 * empties both pools. UI sounds bypass the pools and load synchronously from Resources on each
 * call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ObriTro;

public enum PVESoundUrl
{
    TerrainBGM1
}

public class SoundAssetService : ObriTro.CSingleton<SoundAssetService>
{
    /// <summary>
    /// Editable in the Inspector; passed with the task list to
    /// GameUtility.generateParallelTaskList.
    /// </summary>
    [SerializeField]
    private int m_parallelLoadingCnt = 5;

    private Dictionary<string, AudioClip> m_battleSoundPool = null;
    private Dictionary<string, AudioClip> m_terrainSoundPool = null;

    /// <summary>
    /// Clear drops the references but keeps the dictionaries allocated, so later tasks can add to
    /// them again.
    /// </summary>
    public void clearBattleSoundAsset()
    {
        if (m_battleSoundPool != null)
        {
            m_battleSoundPool.Clear();
        }
        if (m_terrainSoundPool != null)
        {
            m_terrainSoundPool.Clear();
        }
    }


    public List<Task> generatePVEBGMLoadingTask()
    {
        if (m_terrainSoundPool == null)
        {
            m_terrainSoundPool = new Dictionary<string, AudioClip>();
        }
        Dictionary<string, string> nameUrlMap = new Dictionary<string, string>();

        return generateMultiSoundLoadingFLow(nameUrlMap, m_terrainSoundPool);
    }


    public AudioClip getBattleSound(string soundName) {
		
        // A null pool, null name or missing key all give null instead of throwing.
        if(m_battleSoundPool != null && soundName != null && m_battleSoundPool.ContainsKey(soundName))
        {
            return m_battleSoundPool[soundName];
        }
		return null;
    }

    public AudioClip getBattleBGMSound(string soundName)
    {
        if(m_terrainSoundPool != null && soundName != null && m_terrainSoundPool.ContainsKey(soundName))
        {
            return m_terrainSoundPool[soundName];
        }
        return null;
    }

	public AudioClip getUISound(string soundName)
	{
		// The path is relative to a Resources folder; a missing asset, or one that is not an
		// AudioClip, gives null through the as cast.
		UnityEngine.Object obj = Resources.Load("Sounds/" + soundName);
		if(obj != null){
			return obj as AudioClip;
		}
		return null;
	}

	public List<Task> generateBattleEffectSoundTasks() {
		
		if (m_battleSoundPool == null) {
			m_battleSoundPool = new Dictionary<string, AudioClip>();
		}
		string RESOURCES_URL = "/Sounds/";
		Dictionary<string, string> nameUrlMap = new Dictionary<string, string>();
		return generateMultiSoundLoadingFLow(nameUrlMap, m_battleSoundPool);
	}


	string getDefaultUrl(string soundName)
	{
		return "/Sounds/" + soundName;
	}

	

	private IEnumerator loadSoundFlow(KeyValuePair<string,string> nameURLPair,  Dictionary<string, AudioClip> pool) {
        ResourceRequest request = Resources.LoadAsync(nameURLPair.Value);
        yield return request;
        // The first clip stored under a name is kept; if the load found nothing, null is stored
        // under that name.
        if (!pool.ContainsKey(nameURLPair.Key))
		{
            pool.Add(nameURLPair.Key, request.asset as AudioClip);
        }
        yield return null;
	}

	private List<Task> generateMultiSoundLoadingFLow(Dictionary<string, string> nameUrlMap, Dictionary<string, AudioClip> pool) {
        List<Task> tasks = new List<Task>();
        // One task per map entry.
        foreach (KeyValuePair<string,string> nameUrlPair in nameUrlMap)
        {
			tasks.Add(new Task(this, loadSoundFlow(nameUrlPair, pool), false));
        }
        return GameUtility.generateParallelTaskList(this, tasks, m_parallelLoadingCnt);
    }
}
