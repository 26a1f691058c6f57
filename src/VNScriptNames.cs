/*
 * Known speaker names with indices; ChangeName logs an error for any name not among these keys.
 */
using UnityEngine;
using System.Collections.Generic;

public static class VNScriptNames {
	public static Dictionary<string, int> names = new Dictionary<string, int>() 
	{
		{ "Isabella", 0 },
		{ "Rose", 1 },
		{ "Rebecca", 2 },
		{ "???", 3 },
		{ "Ashton", 4 },
		{ "None", 5},
	};
}
