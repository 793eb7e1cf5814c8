/*
 * Static holders: a shared list of language keys, and SaveLanguage, which stores the chosen key
 * under "IDKEY" in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Modules
{
	public static List<string> languageLabel;

	public static void SaveLanguage(string IDKEY)
	{
		PlayerPrefs.SetString ("IDKEY", IDKEY);
	}
}
