/*
 * Declares plain holders for command-line parsing: a switch form with its id and post-string flag,
 * and a character set.
 */
namespace SevenZip.CommandLineParser
{
	public class CommandForm
	{
		public string IDString = "";
		public bool PostStringMode = false;
		public CommandForm(string idString, bool postStringMode)
		{
			IDString = idString;
			PostStringMode = postStringMode;
		}
	};

	class CommandSubCharsSet
	{
		public string Chars = "";
		public bool EmptyAllowed = false;
	}
}
