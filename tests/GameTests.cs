using System;
using System.IO;
using System.Reflection;
using Reign;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in is one world, as Unity is: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	readonly StringWriter output = new StringWriter();

	/// <summary>
	/// xUnit makes a new instance for each test, so every test writes to a fresh writer and sees
	/// only its own lines.
	/// </summary>
	public GameTests() => Console.SetOut(output);

	/// <summary>
	/// The line must end with a newline, so "LoadLevel Game" does not match output of "LoadLevel
	/// GameOver".
	/// </summary>
	bool Said(string line) => output.ToString().Contains(line + Environment.NewLine);

	/// <summary>
	/// A page with the Image, ChangeEffect and Animator that the page tests read, with the animator
	/// wired in by hand as the inspector would.
	/// </summary>
	static ChangeEffect Page()
	{
		GameObject page = new GameObject("Page");
		page.AddComponent<Image>();
		ChangeEffect effect = page.AddComponent<ChangeEffect>();
		effect.EffectAni = page.AddComponent<Animator>();
		return effect;
	}

	static ADSController ReadyAds()
	{
		ADSController ads = new GameObject("ADS").AddComponent<ADSController>();
		ads.RequestIntertitial(false);
		Engine.Frame();
		return ads;
	}

	[Fact]
	public void AdsShowTheBannerAndTheInterstitialAsTheirEventsCome()
	{
		ADSController ads = new GameObject("ADS").AddComponent<ADSController>();
		// banner is a private static field, read by reflection so that its Visible flag can be
		// checked directly.
		Ad banner = (Ad)typeof(ADSController).GetField("banner", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		ads.ShowBanner();
		Assert.True(banner.Visible);
		ads.HideBanner();
		Assert.False(banner.Visible);

		// Each stub event comes one frame after the one before: ReadyForPresentation on the first
		// frame, then Showing and Hidden on the next two, so each frame changes one of the three
		// checks.
		ads.RequestIntertitial(true);
		Assert.False(ads.AvailibleIntertitial());
		Engine.Frame();
		Assert.True(ads.AvailibleIntertitial());
		Engine.Frame();
		Assert.True(ads.ShowingIntertitial());
		Engine.Frame();
		Assert.True(ads.CanceledIntertitial());
	}

	[Fact]
	public void ChangePageWithAdsShowsTheInterstitialThenLoadsTheLevel()
	{
		ADSController ads = ReadyAds();
		Page().ChangePage("Game", true, true);
		Assert.True(Engine.RunUntil(ads.ShowingIntertitial));
		Assert.False(Said("LoadLevel Game"));
		Assert.True(Engine.RunUntil(() => Said("LoadLevel Game")));
	}

	[Fact]
	public void ChangePageWithoutAdsLoadsTheLevelOrQuits()
	{
		// ADS is static and outlives earlier tests; clearing it makes the page take the path with
		// no ad controller.
		ADSController.ADS = null;
		Page().ChangePage("Menu", true, false);
		Assert.True(Engine.RunUntil(() => Said("LoadLevel Menu")));
		// With an empty level name and false, the page quits instead of loading a level.
		Page().ChangePage(string.Empty, false, false);
		Assert.True(Engine.RunUntil(() => Said("Quit")));
	}

	[Fact]
	public void ClosePageWithAdsShowsTheInterstitialThenOpensThePage()
	{
		ADSController ads = ReadyAds();
		ChangeEffect page = Page();
		page.ClosePage(true);
		// The stub animator enters a triggered state at once, so the close animation shows before
		// any frame runs.
		Assert.True(page.EffectAni.GetCurrentAnimatorStateInfo(0).IsName("ClosePage"));
		Assert.True(Engine.RunUntil(ads.ShowingIntertitial));
		Assert.True(Engine.RunUntil(() => page.EffectAni.GetCurrentAnimatorStateInfo(0).IsName("OpenPage")));
	}

	[Fact]
	public void IsDoneWaitsForTheBlurWhileTheImageIsOn()
	{
		ChangeEffect page = Page();
		page.OpenBlur();
		Assert.False(page.IsDone());
		// Play jumps straight to the idle state that IsDone waits for.
		page.EffectAni.Play("ChangePageBlurOpenIdle");
		Assert.True(page.IsDone());
		page.CloseBlur();
		// Once the Image is disabled, IsDone no longer depends on the animator's state.
		page.GetComponent<Image>().enabled = false;
		Assert.True(page.IsDone());
	}

	[Fact]
	public void SharingOpensEachUrlWithItsTextEscaped()
	{
		ShareController.ShareScoreOnFB("1", "link", "pic", "My score", "Top", "Beat me");
		ShareController.ShareTwitter("I scored 1500 & more");
		ShareController.ShareLinkedIn("url", "My title", "sum");
		ShareController.SendEmail("a@b.c", "Hi there", "body", "cc@b.c");
		// Spaces become %20, "&" becomes %26 and "@" becomes %40, while the fixed parts, such as
		// redirect_uri, stay as they are.
		Assert.Equal(new[]
		{
			"OpenURL https://www.facebook.com/dialog/feed?app_id=1&link=link&picture=pic&name=My%20score&caption=Top&description=Beat%20me&redirect_uri=https://facebook.com/",
			"OpenURL https://twitter.com/home?status=I%20scored%201500%20%26%20more",
			"OpenURL https://www.linkedin.com/shareArticle?mini=true&url=url&title=My%20title&summary=sum",
			"OpenURL mailto:a%40b.c?subject=Hi%20there&body=body&cc=cc%40b.c",
		}, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
	}

	[Theory]
	[InlineData(1, 1500f, "1", "1.500", 0.5f, 0f)]
	[InlineData(2, 999f, "2", "999", 0.75f, 0f)]
	[InlineData(3, 0f, "3", "0", 1f, 0f)]
	[InlineData(100, 20f, "?", "20", 1f, 1f)]
	public void ARowShowsItsPlaceNameScoreAndColour(int place, float score, string placeText, string scoreText, float green, float blue)
	{
		// The prefab is inactive, so frames never start it; Instantiate points the clone's fields
		// at the clone's own labels, and making the clone active lets the next frame run its
		// Start.
		GameObject prefab = Example.Row("TopItem");
		prefab.SetActive(false);
		GameObject row = GameObject.Instantiate(prefab);
		TopItems item = row.GetComponent<TopItems>();
		item._itemTop = new ItemTop { index = place, Name = "Ann", BestScore = score };
		row.SetActive(true);
		Engine.Frame();
		Assert.Equal(placeText + ". Ann " + scoreText, Example.Show(item));
		// Worked cases: place 1 gives green 0.5, 2 gives 0.75 and 3 gives 1, while place 100 shows
		// "?" with blue 1; 1500 is written "1.500".
		Assert.Equal(new Color(1f, green, blue, 0.5f), item.backgroundIndex.color);
	}

	[Fact]
	public void DontDestroyKeepsItsObjectThroughLoadLevel()
	{
		GameObject kept = new GameObject("Music");
		kept.AddComponent<DontDestroy>();
		GameObject other = new GameObject("Level");
		Application.LoadLevel("Next");
		// LoadLevel destroyed the other root, so only the kept object stays live.
		Assert.True(kept.activeInHierarchy);
		Assert.False(other.activeInHierarchy);
	}
}
