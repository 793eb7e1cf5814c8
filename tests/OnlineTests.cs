using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Through the score server stand-in, started here on a free loopback port; the game's requests reach it as their proxy.
public class OnlineTests
{
	/// <summary>
	/// A static initializer runs once, so every test shares one server and its data.
	/// </summary>
	static readonly WebProxy server = Start();

	// Starts it once, with three other players' scores.
	static WebProxy Start()
	{
		// Port 0 lets the system pick a free port; app.Urls gives the bound address once the
		// server has started.
		var app = ScoreServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		app.StartAsync().Wait();
		// Set before the seeding requests, since WWW's HttpClient uses the default proxy.
		HttpClient.DefaultProxy = new WebProxy(app.Urls.First());
		Ask("UpdateData.php", "table", "usernamegame", "IDDevice", "bo", "Name", "Bo", "HighestScore", "3000");
		Ask("UpdateData.php", "table", "usernamegame", "IDDevice", "cy", "Name", "Cy", "HighestScore", "2000");
		Ask("UpdateData.php", "table", "usernamegame", "IDDevice", "di", "Name", "Di", "HighestScore", "500");
		return (WebProxy)HttpClient.DefaultProxy;
	}

	public OnlineTests()
	{
		// Put back for every test, because the no-network test points the proxy at a closed port.
		HttpClient.DefaultProxy = server;
		PlayerPrefs.SetString("strName", "Ann");
	}

	static string Ask(string page, params string[] fields)
	{
		WWWForm form = new WWWForm();
		// The fields come in pairs: a name, then its value.
		for (int i = 0; i < fields.Length; i += 2)
			form.AddField(fields[i], fields[i + 1]);
		// The host is never looked up: the proxy, which is the server, receives the request.
		WWW answer = new WWW("http://scores.example/" + page, form);
		Engine.RunUntil(() => answer.isDone);
		return answer.text;
	}

	// The leaderboard scene, once DBConnection.Start has uploaded the player's high score.
	static GetTop Scene(int highScore)
	{
		PlayerPrefs.SetInt("HIGHSCORE", highScore);
		// Cleared so that each scene starts from the same lastUpdate, whatever an earlier test
		// left.
		PlayerPrefs.SetFloat("lastUpdate", 0);
		GetTop top = Example.Build();
		Engine.Frame();
		// "Done" is what UpdateData answers once the row is written.
		Assert.True(Engine.RunUntil(() => Db(top).isOK == "Done"));
		return top;
	}

	static DBConnection Db(GetTop top) => top.dbControl.GetComponent<DBConnection>();

	static string[] Rows(GetTop top) => Db(top).parentObject.transform.Cast<Transform>().Select(row => Example.Show(row.GetComponent<TopItems>())).ToArray();

	[Fact]
	public void StartSubmitsTheHighScore()
	{
		Scene(1234);
		Assert.Equal(1234f, PlayerPrefs.GetFloat("lastUpdate"));
		Assert.Contains("Ann=1234\n", Ask("SelectTop.php", "table", "usernamegame", "limit", "10"));
	}

	[Fact]
	public void TheLeaderboardShowsTheTopInOrderAndThePlayersPlace()
	{
		GetTop top = Scene(1500);
		top.LoadData();
		Example.Settle(top);
		// Ann's own upload of 1500 puts her third among Bo 3000, Cy 2000 and Di 500; rows 5 to 10
		// have no player and show "Unknown 0", and thousands are written with a dot.
		string[] expected = new[] { "1. Bo 3.000", "2. Cy 2.000", "3. Ann 1.500", "4. Di 500" }.Concat(Enumerable.Range(5, 6).Select(i => i + ". Unknown 0")).ToArray();
		Assert.Equal(expected, Rows(top));
		Assert.Equal("3. Ann 1.500", Example.Show(Db(top).userRank.GetComponent<TopItems>()));
		Assert.False(top.WatingPanel.activeSelf);

		// A reload must give the same ten rows rather than append to them, and it must keep the
		// player's row under the leaderboard.
		top.ReLoadData();
		Example.Settle(top);
		Assert.Equal(expected, Rows(top));
		Assert.Same(top.transform, Db(top).userRank.transform.parent);
	}

	[Fact]
	public void RankShowsThePlayersPlace()
	{
		DBConnection db = Db(Scene(2500));
		Text place = new GameObject("Place").AddComponent<Text>();
		// 2500 is beaten only by Bo's 3000, so the place is 1 + 1 = 2.
		db.StartCoroutine(db.Rank(place));
		Assert.True(Engine.RunUntil(() => place.text == "2"));
	}

	[Fact]
	public void StartFetchesTheAppLink()
	{
		const string link = "https://play.google.com/store/apps/details?id=com.example.namegame";
		// Both are cleared so that the link can only come from the server.
		PlayerPrefs.SetString("urlAPP", string.Empty);
		MenuControl.UrlApp = null;
		Scene(1500);
		Assert.True(Engine.RunUntil(() => MenuControl.UrlApp == link));
		Assert.Equal(link, PlayerPrefs.GetString("urlAPP"));
	}

	[Fact]
	public void LanguagesAreListedAndLoadedIntoTheMenu()
	{
		Modules.languageLabel = null;
		DBConnection db = Db(Scene(1500));
		Assert.True(Engine.RunUntil(() => Modules.languageLabel != null));
		// The keys are split from the server's "~"-ended list.
		Assert.Equal(new[] { "EN", "FR" }, Modules.languageLabel);

		GameObject panel = new GameObject("LoadLanguage");
		// Child 0 is the loading sign and child 1 the error sign, which starts hidden.
		new GameObject("Loading").transform.SetParent(panel.transform, false);
		new GameObject("Error").transform.SetParent(panel.transform, false);
		panel.transform.GetChild(1).gameObject.SetActive(false);
		db.StartCoroutine(db.GetDataLanguage("FR", panel));
		Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("IDKEY") == "FR"));
		// Instance is the menu that Example.Build made, whose labels are named Play and Top.
		Assert.Equal(new[] { "Jouer", "Classement" }, MenuControl.Instance.labels.Select(label => label.text));

		// An unknown key has no rows, so the server answers "null", the error sign shows and the
		// loading sign hides.
		db.StartCoroutine(db.GetDataLanguage("XX", panel));
		Assert.True(Engine.RunUntil(() => panel.transform.GetChild(1).gameObject.activeSelf));
		Assert.False(panel.transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void WithoutNetworkTheLeaderboardShowsNoNetwork()
	{
		// A free port is reserved and then released, so connecting to the proxy fails, and WWW
		// ends done with empty text.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
		closed.Stop();
		GetTop top = Example.Build();
		Engine.Frame();
		top.LoadData();
		Assert.True(Engine.RunUntil(() => top.NoNetwork.activeSelf));
		// A failed request leaves isOK as "Error", and the waiting panel is hidden again.
		Assert.Equal("Error", Db(top).isOK);
		Assert.False(top.WatingPanel.activeSelf);
	}
}
