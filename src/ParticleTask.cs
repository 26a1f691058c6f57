/*
 * Runs a ParticleSystem as a Task. The default coroutine plays the system once, restarts the
 * legacy Animation components under the system's parent, inactive ones included, and finishes
 * after the system's duration has elapsed. Pausing or resuming the task also pauses or replays the
 * system.
 */
using UnityEngine;
using System.Collections;
using ObriTro;
using ObriTro.UI;
using UnityExtensions;

public class ParticleTask : Task
{
    private ParticleSystem m_particleSystem;

    public ParticleTask(MonoBehaviour monoClass, ParticleSystem particleSystem, IEnumerator coroutine = null) : base(monoClass, coroutine)
    {
        m_particleSystem = particleSystem;
        if (coroutine == null)
        {
            m_coroutine = taskFlow();
        }
        else
        {
            m_coroutine = coroutine;
        }
    }

    public ParticleTask(MonoBehaviour monoClass) : base(monoClass)
    {

    }

    /// <summary>
    /// No particle system is stored here, so Pause and UnPause only affect the base Task unless the
    /// particleSystem property is set.
    /// </summary>
    public ParticleTask(MonoBehaviour monoClass, IEnumerator coroutine) : base(monoClass, coroutine)
    {

    }

    public ParticleSystem particleSystem
    {
        get
        {
            return m_particleSystem;
        }
        set
        {
            m_particleSystem = value;
        }
    }

    private IEnumerator taskFlow()
    {
		// Duration is read before play starts, and the task ends once that much time has passed,
		// even if particles are still alive.
		float duration = m_particleSystem.duration;
        m_particleSystem.loop = false;
        m_particleSystem.Play();
		
		if (m_particleSystem.transform.parent != null)
		{
			Animation[] animations = m_particleSystem.transform.parent.GetComponentsInChildren<Animation> (true);
			foreach(Animation anime in animations)
			{
				anime.playAutomatically = false;
				anime.Reset();
				anime.Play();
			}
		}

		float time = 0f;

		// Counts scaled frame time: a duration of 2 at 60 frames per second ends after about 120
		// frames.
		while(time < duration)
		{
			time += Time.deltaTime;
			yield return null;
		}

    }
		
    public override void Pause()
    {
        if (m_particleSystem != null)
        {
            if (!m_particleSystem.isPaused)
            {
                m_particleSystem.Pause();
            }
        }

        base.Pause();
    }

    public override void UnPause()
    {
        if (m_particleSystem != null)
        {
            if (m_particleSystem.isPaused)
            {
                m_particleSystem.Play();
            }
        }

        base.UnPause();
    }

}
