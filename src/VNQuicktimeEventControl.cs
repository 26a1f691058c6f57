/*
 * Runs a quick-time event for a named player VN variable. Init must run first to store the
 * variable name and the continuation callback. onComplete sets the variable to 1 and onFailed sets
 * it to 0. Each path logs an analytics result and then resumes the caller through the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using ObriTro;

public class VNQuicktimeEventControl : MonoBehaviour
{
	private string m_varName;

	private BELRENEXAction onQuickTimeEventAction;

	public virtual void Init(string varName, BELRENEXAction callback)
	{
		this.m_varName = varName;
		UnityEngine.Analytics.Analytics.CustomEvent("quicktime started", new Dictionary<string, object>());
		this.onQuickTimeEventAction = callback;
	}

	public void onComplete()
	{
		Analytics.CustomEvent("quicktime end result", new Dictionary<string, object>
		{
			{
				"result",
				"Successful"
			}
		});
		GameUtility.GetGamePlayer().setPlayerVNVariable(this.m_varName, 1);
		// The callback receives one boolean argument, true.
		this.onQuickTimeEventAction.Invoke(new object[]
		{
			true
		});
	}

	public void onFailed()
	{
		Analytics.CustomEvent("quicktime end result", new Dictionary<string, object>
		{
			{
				"result",
				"Failed"
			}
		});
		GameUtility.GetGamePlayer().setPlayerVNVariable(this.m_varName, 0);
		// This path passes the same true argument as onComplete, so the result reaches the caller
		// only through the variable set above.
		this.onQuickTimeEventAction.Invoke(new object[]
		{
			true
		});
	}
}
