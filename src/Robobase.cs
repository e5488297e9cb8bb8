/*
 * Keeps saved robot names in PlayerPrefs as one string, with each name followed by ';'. AddRobot
 * appends a name unless it is already present, and DeleteRobot rebuilds the string without it.
 * GetRobotNameList splits the string and drops the last piece, which is the empty text after the
 * final separator.
 */
using UnityEngine;
using System;

public class Robobase : MonoBehaviour
{
	const string robobaseNameListKey = "RobobaseNameList";

	public string[] GetRobotNameList()
	{
		string nameList = PlayerPrefs.GetString(robobaseNameListKey);

		string[] readNames = nameList.Split(new char[] { ';' });

		// Split yields one extra trailing piece, so "a;b;" gives three pieces and two names.
		string[] robotNames = new string[readNames.Length-1];

		for (int i = 0; i < robotNames.Length; i++)
		{
			robotNames[i] = readNames[i];
		}

		return robotNames;
	}

	public bool HasRobot(string checkName)
	{
		string nameList = PlayerPrefs.GetString(robobaseNameListKey);

		string[] readNames = nameList.Split(new char[] { ';' });

		foreach (string r in readNames)
		{
			if (r == checkName) return true;
		}

		return false;
	}

	public void Clear()
	{
		PlayerPrefs.DeleteKey(robobaseNameListKey);
	}

	public void DeleteRobot(string removeName)
	{
		string addNameList = string.Empty;

		string nameList = PlayerPrefs.GetString(robobaseNameListKey);

		// Dropping empty entries keeps stray separators out of the rewritten list.
		string[] readNames = nameList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (string r in readNames)
		{
			if (r==removeName) continue;

			addNameList += r + ";";
		}

		PlayerPrefs.SetString(robobaseNameListKey, addNameList);
	}

	public void AddRobot(string newName)
	{
		string nameList = PlayerPrefs.GetString(robobaseNameListKey);

		string[] readNames = nameList.Split(new char[] { ';' });

		foreach (string r in readNames)
		{
			if (r == newName) return;
		}

		nameList = nameList + newName + ";";

		PlayerPrefs.SetString(robobaseNameListKey, nameList);
	}
}
