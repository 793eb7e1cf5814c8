// Plain stand-in for the Reign ads plugin: no ad service, no network and no real ad, only the types and members that
// ADSController uses. An interstitial's events reach its callback on later frames, as the real service answers later.
using System.Collections;
using UnityEngine;

namespace Reign
{
	public enum AdEvents { }

	public enum InterstitialAdEvents { CacheFailed, ReadyForPresentation, Showing, Hidden }

	public enum AdAPIs { EditorTestAd, AdMob }

	public enum InterstitialAdAPIs { Interstitial_AdMob }

	public enum AdGravity { BottomCenter }

	public enum Android_AdMob_AdSize { }

	public delegate void AdEventCallbackMethod(AdEvents adEvent, string eventMessage);

	public delegate void InterstitialAdEventCallbackMethod(InterstitialAdEvents adEvent, string eventMessage);

	public class AdDesc
	{
		public bool Visible, Testing, UseClassicGUI, GUIOverrideEnabled;
		public AdEventCallbackMethod EventCallback;
		public float UnityUI_AdMaxWidth, UnityUI_AdMaxHeight, Editor_AdScale;
		public int UnityUI_SortIndex;
		public AdAPIs Editor_AdAPI, Android_AdAPI;
		public AdGravity Editor_AdGravity, Editor_MillennialMediaAdvertising_AdGravity, Android_AdMob_AdGravity;
		public string Editor_MillennialMediaAdvertising_APID, Android_AdMob_UnitID;
		public Android_AdMob_AdSize Android_AdMob_AdSize;
	}

	public class InterstitialAdDesc
	{
		public InterstitialAdEventCallbackMethod EventCallback;
		public bool UseClassicGUI, GUIOverrideEnabled, Testing;
		public int UnityUI_SortIndex;
		public InterstitialAdAPIs Android_AdAPI;
		public string Android_AdMob_UnitID;
	}

	public class Ad
	{
		public bool Visible;
	}

	public static class AdManager
	{
		public static Ad CreateAd(AdDesc desc, System.Action<bool> createdCallback) => new Ad { Visible = desc.Visible };
	}

	public static class InterstitialAdManager
	{
		public static InterstitialAd CreateAd(InterstitialAdDesc desc, System.Action<bool> createdCallback) => new InterstitialAd { desc = desc };
	}

	public class InterstitialAd
	{
		internal InterstitialAdDesc desc;
		static AdService service;

		/// <summary>
		/// Caching never fails here: only ReadyForPresentation is sent and CacheFailed never comes,
		/// whereas a real ad network can fail to fill a request.
		/// </summary>
		public void Cache() => Answer(InterstitialAdEvents.ReadyForPresentation);

		public void Show() => Answer(InterstitialAdEvents.Showing, InterstitialAdEvents.Hidden);

		void Answer(params InterstitialAdEvents[] events)
		{
			if (service == null)
			{
				service = new GameObject("AdService").AddComponent<AdService>();
				Object.DontDestroyOnLoad(service);
			}
			service.StartCoroutine(Send(events));
		}

		IEnumerator Send(InterstitialAdEvents[] events)
		{
			foreach (var adEvent in events)
			{
				// Waiting one frame before each event makes each event come on its own later
				// frame.
				yield return null;
				desc.EventCallback(adEvent, string.Empty);
			}
		}
	}

	class AdService : MonoBehaviour { }
}
