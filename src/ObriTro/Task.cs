using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
	/// <summary>
	/// A coroutine that can be started, paused and killed, and waited on through UntilDone. It runs
	/// on its MonoBehaviour, or on the TaskManager service when it has none.
	/// </summary>
	public class Task
	{
		protected IEnumerator m_coroutine;
		protected MonoBehaviour m_monoClass;
		protected bool m_running;
		protected bool m_paused;
		protected bool m_wasKilled;

		public Task()
		{
		}

		public Task(MonoBehaviour monoClass)
		{
			m_monoClass = monoClass;
		}

		/// <summary>
		/// With autoStart false (the default) the task waits for Start.
		/// </summary>
		public Task(MonoBehaviour monoClass, IEnumerator coroutine, bool autoStart = false)
		{
			m_monoClass = monoClass;
			m_coroutine = coroutine;
			if (autoStart)
			{
				Start();
			}
		}

		/// <summary>
		/// Starts the coroutine at once on the TaskManager service.
		/// </summary>
		public static Task Create(IEnumerator coroutine)
		{
			return new Task(null, coroutine, true);
		}

		/// <summary>
		/// Starts the coroutine at once on monoClass, or on the TaskManager service when it is null.
		/// </summary>
		public static Task Create(MonoBehaviour monoClass, IEnumerator coroutine)
		{
			return new Task(monoClass, coroutine, true);
		}

		public virtual IEnumerator coroutine
		{
			get { return m_coroutine; }
			set { m_coroutine = value; }
		}

		public virtual MonoBehaviour monoClass
		{
			get { return m_monoClass; }
			set { m_monoClass = value; }
		}

		public virtual bool Running
		{
			get { return m_running; }
		}

		public virtual bool Paused
		{
			get { return m_paused; }
		}

		/// <summary>
		/// Each read starts a coroutine that ends when the task is no longer running.
		/// </summary>
		public virtual Coroutine UntilDone
		{
			get { return Runner.StartCoroutine(StillRunning()); }
		}

		private MonoBehaviour Runner
		{
			get { return m_monoClass != null ? m_monoClass : Service.Get<TaskManager>(); }
		}

		/// <summary>
		/// Does nothing while the task is running.
		/// </summary>
		public virtual void Start()
		{
			if (m_running)
			{
				return;
			}
			m_running = true;
			m_paused = false;
			m_wasKilled = false;
			Runner.StartCoroutine(CallWrapper());
		}

		public virtual IEnumerator StillRunning()
		{
			while (Running)
			{
				yield return null;
			}
		}

		public virtual void Pause()
		{
			m_paused = true;
		}

		public virtual void UnPause()
		{
			m_paused = false;
		}

		/// <summary>
		/// The coroutine is not resumed again; the task stops running at once.
		/// </summary>
		public virtual void Kill()
		{
			m_wasKilled = true;
			m_running = false;
			m_paused = false;
		}

		public virtual void Kill(float delayInSeconds)
		{
			Runner.StartCoroutine(KillAfter(delayInSeconds));
		}

		private IEnumerator KillAfter(float delayInSeconds)
		{
			yield return new WaitForSeconds(delayInSeconds);
			Kill();
		}

		private IEnumerator CallWrapper()
		{
			IEnumerator e = m_coroutine;
			while (m_running)
			{
				if (m_paused)
				{
					yield return null;
					continue;
				}
				bool more;
				try
				{
					more = e != null && e.MoveNext();
				}
				catch
				{
					m_running = false;
					throw;
				}
				if (!more)
				{
					m_running = false;
					yield break;
				}
				yield return e.Current;
			}
		}
	}

	/// <summary>
	/// Starts every added task together and runs until all of them have finished.
	/// </summary>
	public class ParallelTasks : Task
	{
		private List<Task> m_tasks = new List<Task>();

		public ParallelTasks(MonoBehaviour monoClass) : base(monoClass)
		{
			m_coroutine = RunAll();
		}

		public void addTask(Task task)
		{
			m_tasks.Add(task);
		}

		public override void Pause()
		{
			base.Pause();
			foreach (Task task in m_tasks)
			{
				task.Pause();
			}
		}

		public override void UnPause()
		{
			base.UnPause();
			foreach (Task task in m_tasks)
			{
				task.UnPause();
			}
		}

		public override void Kill()
		{
			base.Kill();
			foreach (Task task in m_tasks)
			{
				task.Kill();
			}
		}

		private IEnumerator RunAll()
		{
			foreach (Task task in m_tasks)
			{
				if (!task.Running)
				{
					task.Start();
				}
			}
			while (m_tasks.Exists(task => task.Running))
			{
				yield return null;
			}
		}
	}
}
