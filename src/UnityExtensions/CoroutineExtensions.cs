using System.Collections;
using UnityEngine;

namespace UnityExtensions
{
	/// <summary>
	/// Provides extension methods for task with shorthand.
	/// </summary>
	public static class CoroutineExtensions
	{
		/// <summary>
		/// Creates a coroutine Task that will be automatically queued to run.
		/// </summary>
		/// <param name="monoClass">Mono class.</param>
		/// <param name="coroutine">Coroutine.</param>
		/// <returns></returns>
		public static ObriTro.Task StartTask (this MonoBehaviour monoClass, IEnumerator coroutine)
		{
			// The created Task is queued to run on this MonoBehaviour.
			return ObriTro.Task.Create (monoClass, coroutine);
		}

        public static ObriTro.Task StartGlobalTask(this MonoBehaviour monoClass, IEnumerator coroutine)
        {
            // Passes no owner, so the task is not bound to the calling MonoBehaviour.
            return ObriTro.Task.Create( null, coroutine);
        }
    }
}
