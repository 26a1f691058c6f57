/*
 * Converts each question's list of choices into one underscore-joined string keyed by the same
 * name, and records the text of the question currently posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class VNQuestionCache
{
	public Dictionary<string, object> convertedChoices;

	public string currentQuestion;

	public void questionOptions(Dictionary<string, List<string>> options)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		foreach (KeyValuePair<string, List<string>> option in options)
		{
			// For example, ["yes", "no"] becomes "yes_no", and an empty list becomes "".
			string joinedChoices = String.Join("_", option.Value.ToArray<string>());
			dictionary.Add(option.Key, joinedChoices);
		}
		// Replaces the previous map outright instead of merging with it.
		this.convertedChoices = dictionary;
	}

	public void questionPosted(string question)
	{
		this.currentQuestion = question;
	}
}
