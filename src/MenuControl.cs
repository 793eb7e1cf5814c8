/*
 * Keeps the menu that last ran Awake as Instance, and refreshes its labels from PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuControl : MonoBehaviour {
	public static string UrlApp;
	public static MenuControl Instance;

	public Text[] labels;

	void Awake()
	{
		Instance = this;
	}

	public void UpdateLanguage()
	{
		foreach (Text label in labels)
		{
			// Each label's object name is the key, so a "Play" label reads the "Play" string; a
			// label with no stored string keeps its current text.
			label.text = PlayerPrefs.GetString (label.name, label.text);
		}
	}
}
