using UnityEngine;
using Reign;

/// <summary>
/// Persistent owner of one banner and one interstitial. ADS points at the most recently woken
/// instance, and other scripts check it for null before use.
/// </summary>
public class ADSController : MonoBehaviour {
	public static InterfaceController IC;
	public static ADSController ADS;

	[SerializeField]
	private bool isTesting = false;

	[SerializeField]
	private string bannerID = "UNIT BANNER ID";
	private static Ad banner;
	public Android_AdMob_AdSize adSize;

	[SerializeField]
	private string interitialID = "UNIT INTERTITIAL ID";
	private static InterstitialAd interstitial;
	private InterstitialAdEvents eventInterstitial;

	public AdGravity adPosition = AdGravity.BottomCenter;
	private bool alowAutoShow;

	[HideInInspector]
	private bool isCaching = false;

	void Awake()
	{
		ADS = this;
		// Keeps the created ads and their cached state alive across scene loads.
		DontDestroyOnLoad (this.transform.gameObject);

		CreateBanner ();
		CreateIntertitial ();
	}

	public void CreateIntertitial()
	{
		InterstitialAdDesc adDesc = new InterstitialAdDesc ();
		adDesc.EventCallback = eventCallback;
		adDesc.UseClassicGUI = false;
		adDesc.GUIOverrideEnabled = false;
		// This sits one above the banner's sort index of 1000.
		adDesc.UnityUI_SortIndex = 1001;
		adDesc.Testing = isTesting;
		adDesc.Android_AdAPI = InterstitialAdAPIs.Interstitial_AdMob;
		adDesc.Android_AdMob_UnitID = interitialID;

		interstitial = InterstitialAdManager.CreateAd(adDesc, null);
		// Starting at CacheFailed makes AvailibleIntertitial false, so the first
		// RequestIntertitial call begins caching.
		eventInterstitial = InterstitialAdEvents.CacheFailed;
	}

	void eventCallback (InterstitialAdEvents adEvent, string eventMessage)
	{
		// Each event overwrites the last one. The query methods below read only this latest event.
		eventInterstitial = adEvent;
		if (alowAutoShow) 
		{
			if (eventInterstitial == InterstitialAdEvents.ReadyForPresentation)
			{
				ShowIntertitial ();
			}
		}
		// Both a ready event and a failed event end a cache attempt, which lets RequestIntertitial
		// start another.
		if (adEvent == InterstitialAdEvents.ReadyForPresentation) 
		{
			isCaching = false;
		}
		if (adEvent == InterstitialAdEvents.CacheFailed) 
		{
			isCaching = false;
		}
	}

	/// <summary>
	/// This does nothing while a cache is in flight or an ad is already ready. autoShow is recorded
	/// only when a new cache starts.
	/// </summary>
	public void RequestIntertitial(bool autoShow)
	{
		if (!isCaching) 
		{
			if (eventInterstitial != InterstitialAdEvents.ReadyForPresentation) 
			{
				interstitial.Cache ();
				isCaching = true;
				this.alowAutoShow = autoShow;
			}
		}
	}

	public bool AvailibleIntertitial()
	{
		if (eventInterstitial == InterstitialAdEvents.ReadyForPresentation)
			return true;
		return false;
	}

	public void ShowIntertitial()
	{
		interstitial.Show ();
	}

	public bool ShowingIntertitial()
	{
		if (eventInterstitial == InterstitialAdEvents.Showing)
			return true;
		return false;
	}

	/// <summary>
	/// True once the latest event is Hidden, meaning the shown ad was closed.
	/// </summary>
	public bool CanceledIntertitial ()
	{
		if (eventInterstitial == InterstitialAdEvents.Hidden)
			return true;
		return false;
	}

	public void CreateBanner ()
	{
		AdDesc adDesc = new AdDesc ();

		// The ad starts hidden.
		adDesc.Visible = false;

		// Pass events to a function named "eventCallback".
		adDesc.EventCallback = eventCallback;

		// Set some options for the Unity UI.
		adDesc.UnityUI_AdMaxWidth = 0.3f;
		adDesc.UnityUI_AdMaxHeight = 0.15f;

		// Disable the classic GUI.
		adDesc.UseClassicGUI = false;

		// Disable the GUI override functionality (to enhance performance).
		adDesc.GUIOverrideEnabled = false;

		// Set the sort index of the ad (Unity UI only).
		adDesc.UnityUI_SortIndex = 1000;


		//Setting Editor
		// Enable test mode.
		adDesc.Testing = isTesting;

		// Tell the editor to use a test ad and set gravity/scale.
		adDesc.Editor_AdAPI = AdAPIs.EditorTestAd;
		adDesc.Editor_AdGravity = adPosition;
		adDesc.Editor_AdScale = 2.0f;

		// Tell the editor to dummy Millennial Media and set up gravity.
		adDesc.Editor_MillennialMediaAdvertising_APID = string.Empty;
		adDesc.Editor_MillennialMediaAdvertising_AdGravity = adPosition;


		//Setting Android
		// Tell Android to use AdMob and set up its ad unit/gravity/size.
		adDesc.Android_AdAPI = AdAPIs.AdMob;
		adDesc.Android_AdMob_UnitID = bannerID;
		adDesc.Android_AdMob_AdGravity = adPosition;
		adDesc.Android_AdMob_AdSize = adSize;


		// Create the ad based on the values set above.
		banner = AdManager.CreateAd (adDesc, null);
	}

	/// <summary>
	/// Banner events are ignored. This overload is picked by its AdEvents parameter.
	/// </summary>
	void eventCallback (AdEvents adEvent, string eventMessage)
	{
	}

	public void HideBanner ()
	{
		banner.Visible = false;
	}

	public void ShowBanner ()
	{
		banner.Visible = true;
	}

}
