/*
 * Static helpers that reach the loaded game's player and state manager, evaluate and apply short
 * text expressions on VN player variables, and group tasks for parallel runs. Both parsers scan
 * character by character and skip spaces. They collect a name until the first operator character
 * and put every later character into the value text. They then read or write the named variable
 * through GetGamePlayer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ObriTro;
using JsonFx.Json;
public class GameUtility
{
	public static void InitializeGameServices()
	{
		Service.Init();
		Service.Get<ADUtilServiceManager>();
	}

	public static GamePlayer GetGamePlayer()
	{
		return (GamePlayer)GameLoader.Instance.GameStateManager.GamePlayer;
	}

	public static GameStateManager GetGameStateManager()
	{
		return GameLoader.Instance.GameStateManager;
	}

	/// <summary>
	/// Evaluates one condition, such as "gold &gt; 10": varName "gold", GREATER_THAN, value 10,
	/// then compares the player's variable, cast to int, with 10. Only the first operator character
	/// counts, so "&gt;=" leaves "=10" as the value, which fails to parse and returns false. A
	/// missing name, operator or number logs an error and returns false.
	/// </summary>
	public static bool parseAndCheckCondition(string conditionString)
	{
		string varName = string.Empty;
		int operatorType = -1;
		string operatorValue = string.Empty;
		int intOperatorValue = 0;

		bool hasReachedOperator = false;
				
		for(int i = 0; i < conditionString.Length; i++)
		{
			char currChar = conditionString[i];

			if(currChar == ' '){continue;}

			if(!hasReachedOperator)
			{
				if((operatorType = getCharOperatorValue(currChar)) == -1)
				{
					varName += currChar;
				}
				else
				{
					hasReachedOperator = true;
				}
			}
			else
			{
				operatorValue += currChar;
			}
		}

		Debug.Log ("name= " + varName + " operator= " + operatorType + " value= " + operatorValue);

		if (varName == string.Empty)
		{
			D.Error ("NO VARIABLE NAME IN CONDITION!");
			return false;
		}
		
		if (operatorType == -1)
		{
			D.Error ("NO VALID OPERATOR FOUND!");
			return false;
		}

		if(!int.TryParse(operatorValue, out intOperatorValue))
		{
			D.Error ("OPERATOR VALUE IS INVALID NUMBER!");
			return false;
		}

		float varValue = GameUtility.GetGamePlayer().getPlayerVNVariable(varName);
		switch(operatorType)
		{
			case (int)VNConditionalOperator.EQUAL :
				return ((int)varValue == intOperatorValue);

			case (int)VNConditionalOperator.GREATER_THAN :
				return ((int)varValue > intOperatorValue);

			case (int)VNConditionalOperator.LESS_THAN :
				return ((int)varValue < intOperatorValue);
			default:
				return false;		

		}
	}
	/// <summary>
	/// Splits taskList in order into ParallelTasks groups of parallelTaskCnt, with any remainder in
	/// a last group: 5 tasks with a count of 2 give {0,1}, {2,3}, {4}. A null or empty list gives
	/// an empty result. parallelTaskCnt must be positive, because zero makes the modulo throw.
	/// </summary>
	public static List<Task> generateParallelTaskList(MonoBehaviour mono, List<Task> taskList, int parallelTaskCnt)
	{
		List<Task> parallelTaskList = new List<Task>();
		ParallelTasks parTask = new ParallelTasks(mono);
		if(taskList == null)
		{
			return parallelTaskList;
		}

		for(int i = 0; i < taskList.Count; i++)
		{	
			Task task = taskList[i];
			parTask.addTask(task);
			if(i % parallelTaskCnt == parallelTaskCnt - 1 || i == taskList.Count - 1)
			{
				parallelTaskList.Add(parTask);
				parTask = new ParallelTasks(mono);
			}
		}


		return parallelTaskList;

	}

	private static int getCharOperatorValue(char currentChar)
	{
		int operatorCode = -1;
		if(currentChar == '>')
		{
			operatorCode = (int)VNConditionalOperator.GREATER_THAN;
		}
		else if(currentChar == '<')
		{
			operatorCode = (int)VNConditionalOperator.LESS_THAN;
		}
		else if(currentChar == '=')
		{
			operatorCode = (int)VNConditionalOperator.EQUAL;
		}
		
		return operatorCode;
	}

	/// <summary>
	/// Applies each entry, such as "hp - 5", "hp + 5" or "hp = 5", to the named player variable.
	/// Only the first operator character acts as the operator, so "hp = -3" sets -3, and a value
	/// that fails to parse counts as 0. The checks after the loop see only the fields left by the
	/// last entry, after every entry has been applied. An empty list returns false.
	/// </summary>
	public static bool ParseAndSetValues(List<string> value)
	{
		string varName = string.Empty;
		int operatorType = -1;
		int operatorValue = -1;
		string operationValue = string.Empty;
		int intOperationValue = 0;

				
		for(int j = 0; j < value.Count; j++)
		{	
			varName = string.Empty;
			operatorType = -1;
			operatorValue = -1;
			operationValue = string.Empty;
			intOperationValue = 0;

			bool isReadingName = true;

			for(int i = 0; i < value[j].Length; i++)
			{
				
				char currChar = value[j][i];
				
				if(currChar == ' '){continue;}

				if(isReadingName)
				{
					if((operatorType = getCharValue(currChar)) == -1)
					{
						varName += currChar;
					}
					else
					{
						isReadingName = false;
					}
				}
				else
				{
					operationValue += currChar;
					Debug.Log (operationValue);

				}

				
			}

			int.TryParse(operationValue, out operatorValue);
			
			switch(operatorType)
			{
				case (int)VNOperator.MINUS :
				int minusValue = GameUtility.GetGamePlayer().getPlayerVNVariable(varName);
				GameUtility.GetGamePlayer().setPlayerVNVariable(varName, minusValue -= operatorValue);

				break;

				case (int)VNOperator.EQUAL :
				GameUtility.GetGamePlayer().setPlayerVNVariable(varName, operatorValue);
				
				break;

				case (int)VNOperator.PLUS :
				int plusValue = GameUtility.GetGamePlayer().getPlayerVNVariable(varName);
				GameUtility.GetGamePlayer().setPlayerVNVariable(varName, plusValue += operatorValue);
				
				break;
				
			}
		}

		if (varName == string.Empty)
		{
			D.Error ("NO VARIABLE NAME IN CONDITION!");
			return false;
		}
		
		if (operatorType == -1)
		{
			D.Error ("NO VALID OPERATOR FOUND!");
			return false;
		}
		
		if(!int.TryParse(operationValue, out intOperationValue))
		{
			D.Error ("OPERATOR VALUE IS INVALID NUMBER!");
			return false;
		}

		
		return true;		
		
		
	}
	private static int getCharValue(char currChar)
	{
		int operatorCode = -1;
		if(currChar == '=')
		{
			operatorCode = (int)VNOperator.EQUAL;
		}
		else if(currChar == '+')
		{
			operatorCode = (int)VNOperator.PLUS;
		}
		else if(currChar == '-')
		{
			operatorCode = (int)VNOperator.MINUS;
		}
		
		return operatorCode;
	}

}
