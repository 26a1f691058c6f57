/*
 * Records one parsed switch: whether it appeared, its minus flag, trailing strings and a character
 * index.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
	public class SwitchResult
	{
		public bool ThereIs;
		public bool WithMinus;
		public ArrayList PostStrings = new System.Collections.ArrayList();
		public int PostCharIndex;
		public SwitchResult()
		{
			ThereIs = false;
		}
	}
}
