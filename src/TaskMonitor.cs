/*
 * Collects tasks so they can be paused, resumed and awaited as a group. Tasks are started on, and
 * the wait coroutine runs on, either the TaskManager service or a given MonoBehaviour.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnityExtensions;
using ObriTro;

public class TaskMonitor
{
	public TaskMonitor ()
	{
		m_tasks = new List<Task> ();
		m_mono = Service.Get<TaskManager> ();
	}

	public TaskMonitor (MonoBehaviour mono)
	{
		m_tasks = new List<Task> ();
		m_mono = mono;
	}

	public bool areRunning {
		get { return m_areRunning; }
	}

	public int count {
		get { return m_tasks.Count; }
	}

	/// <summary>
	/// Each access starts a new stillRunning coroutine, which ends by clearing the list.
	/// </summary>
	public Coroutine allTasksDone {
		get { return m_mono.StartCoroutine (stillRunning ()); }
	}

	public void pause ()
	{
		foreach (Task task in m_tasks) {
			if (task != null) {
				task.Pause ();
			}
		}
	}

	public void unPause ()
	{
		foreach (Task task in m_tasks) {
			if (task != null) {
				task.UnPause ();
			}
		}
	}

	public void addTask (Task task)
	{		
		m_tasks.Add (task);
	}

	public void startMonitorTask (IEnumerator corutine)
	{
		Task task = m_mono.StartTask(corutine);
		m_tasks.Add(task);
	}

	public void reset ()
	{
		m_tasks.Clear ();
	}

	/// <summary>
	/// Each frame this scans the list and stops at the first running task, so only finished tasks
	/// before it are removed that frame. Once none run, it waits one more frame and clears the
	/// list, which also drops any tasks added in the meantime.
	/// </summary>
	public IEnumerator stillRunning ()
	{
		m_areRunning = true;
		
		List<Task> finishedTaskList = new List<Task> ();

		while (m_areRunning) {
			bool anyRunning = false;
			
			foreach (Task task in m_tasks) {
				if (task.Running) {
					anyRunning = true;
					break;
				} else {
					finishedTaskList.Add (task);
				}
			}

			m_areRunning = anyRunning;

			foreach (Task finishedTask in finishedTaskList) {
				m_tasks.Remove (finishedTask);
			}

			yield return null;
		}
		
		yield return null; // waiting a extra frame for last task to run
		
		reset ();
	}


	private List<Task> m_tasks;
	private MonoBehaviour m_mono;
	private bool m_areRunning;
}
