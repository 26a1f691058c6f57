namespace UnityExtensions
{
	public static class DelegateExtensions
	{
		/// <summary>
		/// Calls every handler with the given arguments; does nothing when there is none.
		/// </summary>
		public static void InvokeEvent(this BELRENEXAction action, params object[] args)
		{
			if (action != null)
			{
				action(args);
			}
		}

		public static void InvokeEvent(this System.Action action)
		{
			if (action != null)
			{
				action();
			}
		}
	}
}
