/*
 * Runs a list of actions in order as one Task, each action followed by a wait counted in frames or
 * in seconds. The coroutine is built from the list when Start is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObriTro;

/// <summary>
/// Holds one action with its arguments and its wait; m_usingFrames picks whether m_waitFrames or
/// m_waitTime applies.
/// </summary>
public class TaskCoroutineWrapper
{	
	public BELRENEXAction m_action;
	public object[] m_inputs;
	
	public bool m_usingFrames;
	public int m_waitFrames;
	public float m_waitTime;
	
	public TaskCoroutineWrapper (int waitFrame, BELRENEXAction action, params object[] param)
	{
		m_action = action;
		m_inputs = param;
		m_usingFrames = true;
		m_waitFrames = waitFrame;
	}
	
	public TaskCoroutineWrapper (float waitTime, BELRENEXAction action, params object[] param)
	{
		m_action = action;
		m_inputs = param;
		m_usingFrames = false;
		m_waitTime = waitTime;
	}
	
}

public class TaskWrapper : Task
{
	private List<TaskCoroutineWrapper> m_coroutineList;
	
	public TaskWrapper (MonoBehaviour mono) : base(mono)
	{
		m_coroutineList = new List<TaskCoroutineWrapper>();
	}
	
	public void addCoroutine(int waitFrames, BELRENEXAction action, params object[] param)
	{
		TaskCoroutineWrapper wrapper = new TaskCoroutineWrapper(waitFrames, action, param);
		m_coroutineList.Add(wrapper);
	}
	
	public void addCoroutine(float waitTime, BELRENEXAction action, params object[] param)
	{
		TaskCoroutineWrapper wrapper = new TaskCoroutineWrapper(waitTime, action, param);
		m_coroutineList.Add(wrapper);
	}
	
	public override void Start()
	{
		m_coroutine = initCoroutines();
		base.Start();
	}
	
	/// <summary>
	/// Calls each action at once, then waits before the next. For example, an entry with 2 frames
	/// followed by one with 0.5 seconds runs action 1, yields 2 frames, runs action 2, yields until
	/// 0.5 seconds of frame time have passed, then yields one final frame. A wait of 0 or less
	/// moves on in the same frame.
	/// </summary>
	private IEnumerator initCoroutines()
	{
		foreach (TaskCoroutineWrapper wrapper in m_coroutineList)
		{
			wrapper.m_action(wrapper.m_inputs);
			if (wrapper.m_usingFrames)
			{
				int frameCnt = wrapper.m_waitFrames;
				while(frameCnt > 0)
				{
					frameCnt--;
					yield return null;
				}
			}
			else
			{
				float time = wrapper.m_waitTime;
				while (time > 0)
				{
					time -= Time.deltaTime;
					yield return null;
				}
			}
		}
		yield return null;
	}
}
