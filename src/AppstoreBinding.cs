/*
 * Declares a sealed class with an empty constructor and no members.
 */
using UnityEngine;
using UnityExtensions;
using Ionic.Zlib;
using ObriTro;

public sealed class AppstoreBinding {
	public AppstoreBinding()
	{
		
	}
}
