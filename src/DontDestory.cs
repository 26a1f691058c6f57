/*
 * Keeps this component's object alive across scene loads after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class DontDestory : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}
}
