/*
 * Keeps achievement flags in PlayerPrefs as 1 or 0 and queues in popups the name of each one
 * turned on while off; writing to storage happens only through saveAchives.
 */
using System.Collections.Generic;
using UnityEngine;

public class Achievements
{
	public static List<string> popups = new List<string>();

	public static bool getAchive(string _name)
	{
		return PlayerPrefs.GetInt(_name) == 1;
	}

	public static void setAchiveDone(string _name, bool _state)
	{
		if(_state && !getAchive(_name))
			popups.Add(_name);
		PlayerPrefs.SetInt(_name, _state ? 1 : 0);
	}

	public static void setAchiveDoneAndSave(string _name, bool _state)
	{
		setAchiveDone(_name, _state);
		saveAchives();
	}

	public static void saveAchives()
	{
		PlayerPrefs.Save();
	}
}
