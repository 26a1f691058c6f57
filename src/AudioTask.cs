/*
 * Runs an AudioSource as a Task. By default the task's coroutine plays the source and finishes
 * once the source stops playing. Pausing or resuming the task also pauses the source, or calls
 * Play on it, before the call passes to the base Task.
 */
using UnityEngine;
using System.Collections;
using ObriTro;
using ObriTro.UI;

public class AudioTask : Task 
{
	private AudioSource m_audioSource;

	public AudioTask(MonoBehaviour monoClass, AudioSource audioSource, IEnumerator coroutine = null) : base (monoClass, coroutine) 
	{
		m_audioSource = audioSource;

		if (coroutine == null)
		{
			m_coroutine = taskFlow();
		}
		else
		{
			m_coroutine = coroutine;
		}
	}

	/// <summary>
	/// Leaves the coroutine unset, so one must be supplied through setCoroutine before the task
	/// starts.
	/// </summary>
	public AudioTask (MonoBehaviour monoClass) : base(monoClass)
	{

	}

	public AudioSource audioSource
	{
		get
		{
			return m_audioSource;
		}
		set
		{
			m_audioSource = value;
		}
	}

	public void setCoroutine(IEnumerator coroutine)
	{
		m_coroutine = coroutine;
	}

	private IEnumerator taskFlow()
	{
		m_audioSource.Play();
		
		while(m_audioSource.isPlaying)
		{
			yield return null;
		}
		
	}

	public override void Pause ()
	{
		if (m_audioSource != null)
		{
			if (m_audioSource.isPlaying)
			{
				m_audioSource.Pause ();
			}
		}

		base.Pause ();
	}

	public override void UnPause ()
	{
		if (m_audioSource != null)
		{
			if (!m_audioSource.isPlaying)
			{
				m_audioSource.Play ();
			}
		}

		base.UnPause ();
	}

}
