using System;
using System.Collections.Generic;
using ObriTro;

/// <summary>
/// The story player: story variables, the chapter title shown on save slots, and the state of the
/// story screen. A save takes that state from the live VN managers; a loaded player hands it back
/// through getVNState and getVNUIState.
/// </summary>
public class GamePlayer : Player
{
	public bool isLoadGame;

	public VNManager m_vnManager;
	public VNUIManager m_vnuiManager;

	private string m_stageTitle = string.Empty;
	private Dictionary<string, int> m_vnVariables = new Dictionary<string, int>();
	private Dictionary<string, object> m_vnState;
	private Dictionary<string, object> m_vnUIState;

	/// <summary>
	/// A new game: no story variables, no title and no story state to restore.
	/// </summary>
	public void RunDefaultStateScript()
	{
		resources = new Dictionary<string, uint>();
		m_vnVariables.Clear();
		m_stageTitle = string.Empty;
		m_vnState = null;
		m_vnUIState = null;
		isLoadGame = false;
	}

	public void setStageTitle(string title)
	{
		m_stageTitle = title;
	}

	public string getStageTitle()
	{
		return m_stageTitle;
	}

	/// <summary>
	/// A variable that was never set reads 0.
	/// </summary>
	public int getPlayerVNVariable(string varName)
	{
		int value;
		m_vnVariables.TryGetValue(varName, out value);
		return value;
	}

	public void setPlayerVNVariable(string varName, int value)
	{
		m_vnVariables[varName] = value;
		IsDirty = true;
	}

	public Dictionary<string, object> getVNState()
	{
		return m_vnState;
	}

	public Dictionary<string, object> getVNUIState()
	{
		return m_vnUIState;
	}

	/// <summary>
	/// The story state is read from the managers at save time; without a story screen the state
	/// this player was loaded with is kept.
	/// </summary>
	public override Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> dict = base.ToDict();
		Dictionary<string, object> variables = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> pair in m_vnVariables)
		{
			variables.Add(pair.Key, pair.Value);
		}
		if (m_vnManager != null)
		{
			m_vnState = m_vnManager.ToDict();
		}
		if (m_vnuiManager != null)
		{
			m_vnUIState = m_vnuiManager.ToDict();
		}
		dict.Add("vnVariables", variables);
		dict.Add("stageTitle", m_stageTitle);
		dict.Add("vnState", m_vnState);
		dict.Add("vnUIState", m_vnUIState);
		return dict;
	}

	public override void FromDict(DictionaryExtended info)
	{
		base.FromDict(info);
		m_vnVariables.Clear();
		Dictionary<string, object> variables = info.Get<Dictionary<string, object>>("vnVariables");
		if (variables != null)
		{
			foreach (KeyValuePair<string, object> pair in variables)
			{
				m_vnVariables[pair.Key] = Convert.ToInt32(pair.Value);
			}
		}
		m_stageTitle = info.Get<string>("stageTitle");
		m_vnState = info.Get<Dictionary<string, object>>("vnState");
		m_vnUIState = info.Get<Dictionary<string, object>>("vnUIState");
	}
}
