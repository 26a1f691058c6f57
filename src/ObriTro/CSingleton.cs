using UnityEngine;

namespace ObriTro
{
	/// <summary>
	/// A service component. Service.Add and Service.Get keep one instance of each type on the
	/// service host.
	/// </summary>
	public class CSingleton : MonoBehaviour
	{
	}

	public class CSingleton<T> : CSingleton where T : CSingleton<T>
	{
	}
}
