// The start: does Unity's part and no more. It builds the leaderboard scene as the scene file and the inspector would,
// puts the player's name and high score (from the command line) in PlayerPrefs, presses the leaderboard button and
// prints what the leaderboard shows. Run: Example NAME HIGHSCORE
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Example
{
	public static void Main(string[] args)
	{
		PlayerPrefs.SetString("strName", args[0]);
		PlayerPrefs.SetInt("HIGHSCORE", int.Parse(args[1]));
		GetTop top = Build();
		Engine.Frame();
		top.LoadData();
		Settle(top);
		DBConnection db = top.dbControl.GetComponent<DBConnection>();
		if (top.NoNetwork.activeSelf)
		{
			Console.WriteLine("No network");
			return;
		}
		foreach (Transform row in db.parentObject.transform)
			Console.WriteLine(Show(row.GetComponent<TopItems>()));
		Console.WriteLine("You: " + Show(db.userRank.GetComponent<TopItems>()));
	}

	public static GetTop Build()
	{
		DBConnection db = new GameObject("DBConnection").AddComponent<DBConnection>();
		GameObject leaderboard = new GameObject("Leaderboard");
		db.parentObject = Child(leaderboard, "Content");
		db.childObject = Row("TopItem");
		db.childObject.SetActive(false);
		db.userRank = Row("ItemRank");
		db.userRank.transform.SetParent(leaderboard.transform, false);
		db.userRank.SetActive(false);

		GetTop top = leaderboard.AddComponent<GetTop>();
		top.dbControl = db.gameObject;
		top.WatingPanel = Child(leaderboard, "WatingPanel");
		top.NoNetwork = Child(leaderboard, "NoNetwork");
		top.NoNetwork.SetActive(false);

		MenuControl menu = new GameObject("Menu").AddComponent<MenuControl>();
		menu.labels = new[] { Label(menu.gameObject, "Play"), Label(menu.gameObject, "Top") };
		return top;
	}

	// Runs frames until the leaderboard shows its rows and the player's own row, or the no-network panel.
	public static void Settle(GetTop top)
	{
		DBConnection db = top.dbControl.GetComponent<DBConnection>();
		Engine.RunUntil(() => top.NoNetwork.activeSelf || db.userRank.activeSelf && db.parentObject.transform.Cast<Transform>().Count() == db.limitOrder);
		Engine.Frame();
	}

	public static string Show(TopItems row) => row.index.text + ". " + row.Name.text + " " + row.BestScore.text;

	public static GameObject Row(string name)
	{
		GameObject row = new GameObject(name) { tag = "ItemTop" };
		TopItems item = row.AddComponent<TopItems>();
		item.backgroundIndex = row.AddComponent<Image>();
		item.index = Label(row, "Index");
		item.Name = Label(row, "Name");
		item.BestScore = Label(row, "BestScore");
		return row;
	}

	static Text Label(GameObject parent, string name)
	{
		Text label = Child(parent, name).AddComponent<Text>();
		label.text = name;
		return label;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
