/*
 * Talks to a remote score service through WWW form posts: it uploads this device's best score,
 * fills a top list with instantiated UI rows, fetches the device's own rank, and downloads a store
 * link and language strings into PlayerPrefs. Each score request sets the shared isOK field to
 * "Wait", then to "Done" or "Error", and other components poll it to drive their panels. All score
 * requests name the same per-game table built in Awake, and CreateValue refreshes device ID and
 * player name before each one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DBConnection : MonoBehaviour {
    public static DBConnection dbConnect;

	public string nameGame = "NAME GAME";

	private string table = string.Empty;

	[HideInInspector]
	public string isOK = "Wait";

	[Header ("UPDATE HIGHEST")]
	private string urlUpdateHighest = "http://scores.example/UpdateData.php";

	[Header ("GET TOP")]
	private string urlGetTop = "http://scores.example/SelectTop.php";
	/// <summary>
	/// Static, set by GetTop(int) just before the coroutine that reads it starts.
	/// </summary>
	private static int limit;

	[Header ("Get Rank")]
	private string urlGetRank = "http://scores.example/SelectRank.php";

	public GameObject parentObject;
	public GameObject childObject;
	public GameObject userRank;

	public int limitOrder = 10;
	private string _iddevice;
	private string _name;
	private List<GameObject> listRank;

	// Use this for initialization
	void Awake () 
    {
        dbConnect = this;
		// Spaces removed and lower-cased, e.g. nameGame "Space Run" gives table "userspacerun";
		// Awake runs before Start, so the name exists before any request.
		table = "user" + nameGame.Replace (" ", string.Empty).ToLower ();
	}

	void Start()
	{
		StartCoroutine (GetListLanguage());
		// The store link is fetched only while none is cached in PlayerPrefs.
		if (PlayerPrefs.GetString ("urlAPP", string.Empty) == string.Empty) 
		{
			StartCoroutine (GetLinkUrl ());
		}
        
        // lastUpdate holds the last score the server accepted, so an upload that failed earlier is
        // retried on the next start.
        if (PlayerPrefs.GetFloat("lastUpdate", 0) < PlayerPrefs.GetInt("HIGHSCORE", 0))
        {
            UpdateHighest(PlayerPrefs.GetInt("HIGHSCORE", 0));
        }

        CreateValue ();
	}

	void CreateValue()
	{
		_iddevice = SystemInfo.deviceUniqueIdentifier;
		_name = PlayerPrefs.GetString("strName", string.Empty);
		// Falls back to the device name when no "strName" preference is saved.
		if(_name == string.Empty)
			_name = SystemInfo.deviceName;
	}

	public void UpdateHighest(float _highestScore)
	{
		CreateValue ();
		StartCoroutine (UpdateData (_highestScore));
	}

	public void GetTop(int _limitOrder)
	{
		// Rows made by an earlier call are destroyed before new ones are requested.
		if (listRank == null) 
		{
			listRank = new List<GameObject> ();
		} 
		else 
		{
			foreach (GameObject itemChild in listRank) 
			{
				Destroy (itemChild);
			}
		}
		limit = _limitOrder;
		CreateValue ();
		StartCoroutine (GetTop ());
	}

	public void ShowRank()
	{
		
		CreateValue ();
		StartCoroutine (GetRank ());
	}

	IEnumerator UpdateData(float _highestScore)
	{
		isOK = "Wait";

		WWWForm form = new WWWForm ();
		form.AddField ("table", table);
		form.AddField ("IDDevice", _iddevice);
		form.AddField ("Name", _name);
		// Invariant culture keeps a dot as the decimal separator whatever the device locale.
		form.AddField ("HighestScore", _highestScore.ToString (System.Globalization.CultureInfo.InvariantCulture));

		WWW _resuilt = new WWW (urlUpdateHighest, form);
		// Polls every 10 ms until the request finishes before reading its text.
		while (!_resuilt.isDone) 
		{
			yield return new WaitForSeconds (0.01f);
		}
		yield return _resuilt;
		// Only the exact reply "Done" counts as success, and only then is lastUpdate moved, which
		// stops Start and Rank from uploading the same score again.
		if (_resuilt.text == "Done") {
			isOK = "Done";
			PlayerPrefs.SetFloat ("lastUpdate", _highestScore); 
		} 
		else 
		{
			isOK = "Error";
		}
	}

	IEnumerator GetTop()
	{
		isOK = "Wait";

		WWWForm form = new WWWForm ();

		form.AddField ("table", table);
		form.AddField ("limit", limit.ToString ());

		WWW _resuilt = new WWW (urlGetTop, form);

		while (!_resuilt.isDone) {
			yield return new WaitForSeconds (0.01f);
		}

		yield return _resuilt;

		if (_resuilt.text != "null" && _resuilt.text != string.Empty) {
			isOK = "Done"; 

			int index = 1;

			// Replies are "Name=Score" lines; e.g. "Ann=1200\nBob=950\n" splits into three pieces,
			// and the loop stops at the first piece equal to the last one, the empty tail, giving
			// rows 1 and 2.
			string[] _tempResuilt = _resuilt.text.Split ('\n');

			foreach (string str in _tempResuilt) {
				if (str == _tempResuilt [_tempResuilt.Length - 1])
					break;

				string[] _strTemp = str.Replace ("\n", string.Empty).Split ('=');

				ItemTop _itemTop = new ItemTop ();
				_itemTop.index = index;
				_itemTop.Name = _strTemp [0];
				_itemTop.BestScore = float.Parse (_strTemp [1], System.Globalization.CultureInfo.InvariantCulture);

				GameObject _itemTemp = Instantiate (childObject);

				_itemTemp.transform.SetParent (parentObject.transform, false);
				_itemTemp.transform.localScale = new Vector3 (1f, 1f, 1f);
				_itemTemp.transform.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;

				TopItems _itemTop10 = _itemTemp.GetComponent<TopItems> ();
				_itemTop10._itemTop = _itemTop;
                _itemTemp.SetActive(true);
                listRank.Add (_itemTemp);
				
				index++;
			}

			// Pads with "Unknown" rows scored 0 up to limitOrder, not the requested limit: with
			// two results and limitOrder 10, rows 3 to 10 are placeholders.
			while (index <= limitOrder) {
				ItemTop _itemTop = new ItemTop ();
				_itemTop.index = index;
				_itemTop.Name = "Unknown";
				_itemTop.BestScore = 0;
				GameObject _itemTemp = Instantiate (childObject);

				_itemTemp.transform.SetParent (parentObject.transform, false);
				_itemTemp.transform.localScale = new Vector3 (1f, 1f, 1f);
				_itemTemp.transform.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;

				TopItems _itemTop10 = _itemTemp.GetComponent<TopItems> ();
				_itemTop10._itemTop = _itemTop;

				index++;
                _itemTemp.SetActive(true);
                listRank.Add (_itemTemp);
			}
		} 
		else if (_resuilt.text != string.Empty)
		{
			isOK = "Error";
		}
		else 
		{
			isOK = "Error";
		}
	}

	IEnumerator GetRank()
	{
		isOK = "Wait";

		WWWForm form = new WWWForm ();
		form.AddField ("table", table);
		form.AddField ("IDDevice", _iddevice);

		WWW _resuilt = new WWW (urlGetRank, form);
		while (!_resuilt.isDone) 
		{
			yield return new WaitForSeconds (0.01f);
		}
		yield return _resuilt;

		// Any non-empty reply is "Done"; "null" means no entry, so the rank row keeps what it had.
		if (_resuilt.text != string.Empty) 
		{
			isOK = "Done";
			if (_resuilt.text != "null") {
				ItemTop _itemTop = new ItemTop ();
				_itemTop.index = int.Parse (_resuilt.text.Replace ("\n", string.Empty));
				_itemTop.Name = _name;
				// The shown score is the last uploaded one from PlayerPrefs, not a server value.
				_itemTop.BestScore = PlayerPrefs.GetFloat ("lastUpdate");

				TopItems userItem = userRank.GetComponent<TopItems> ();
				userItem._itemTop = _itemTop;
				userRank.SetActive (true);

				// TopItems reads its data only in Start, so the row must be refreshed by hand.
				userItem.ReStart ();
			}
		} 
		else 
		{
			isOK = "Error";

            userRank.SetActive(false);
		}
	}

	/// <summary>
	/// Writes the rank number into the given Text; a pending upload is started but not awaited
	/// before the rank query is sent.
	/// </summary>
	public IEnumerator Rank(Text rank)
	{
        if (PlayerPrefs.GetFloat("lastUpdate", 0) < PlayerPrefs.GetInt("HIGHSCORE", 0))
        {
            UpdateHighest(PlayerPrefs.GetInt("HIGHSCORE", 0));
        }

        isOK = "Wait";

		WWWForm form = new WWWForm ();
		form.AddField ("table", table);
		form.AddField ("IDDevice", _iddevice);

		WWW _resuilt = new WWW (urlGetRank, form);
		while (!_resuilt.isDone) 
		{
			yield return new WaitForSeconds (0.1f);
		}
		yield return _resuilt;

		if (_resuilt.text != string.Empty) 
		{
			isOK = "Done";
			if (_resuilt.text != "null") {
				rank.text = int.Parse (_resuilt.text.Replace ("\n", string.Empty)).ToString();
			}
		} 
		else 
		{
			isOK = "Error";
		}
	}

	public IEnumerator GetLinkUrl()
	{
		string urlGetLink = "http://scores.example/GetLink.php";

		WWWForm form = new WWWForm ();

		form.AddField ("PLATFORM", "ANDROID");
		form.AddField ("nameGame", nameGame.Replace (" ", string.Empty));

		WWW _resuilt = new WWW (urlGetLink, form);
		while (!_resuilt.isDone) 
		{
			yield return new WaitForSeconds (0.01f);
		}
		yield return _resuilt;
		if (_resuilt.text != string.Empty && _resuilt.text != "null") 
		{
			// Cached in PlayerPrefs so later starts skip this request.
			MenuControl.UrlApp = _resuilt.text;
			PlayerPrefs.SetString ("urlAPP", MenuControl.UrlApp);
		} 
	}

	/// <summary>
	/// Expects "key=value" pairs joined by '~', each saved as a PlayerPrefs string; pieces without
	/// exactly one '=' are skipped. On an empty or "null" reply the first child of loadlanguage is
	/// hidden and the second shown.
	/// </summary>
	public IEnumerator GetDataLanguage(string IDKEY, GameObject loadlanguage)
	{
		loadlanguage.SetActive (true);

		string urlLanguage = "http://scores.example/GetLanguage.php";

		WWWForm form = new WWWForm ();

		form.AddField ("IDKEY", IDKEY);

		WWW _resuilt = new WWW (urlLanguage, form);
		while (!_resuilt.isDone) 
		{
			yield return new WaitForSeconds (0.1f);
		}

		if (_resuilt.text != string.Empty && _resuilt.text != "null") 
		{
			string[] groupStr = _resuilt.text.Split ('~');

			foreach (string item in groupStr) 
			{
				if (item != string.Empty) 
				{
					string[] str = item.Split ('=');

					if (str.Length == 2) 
					{
						PlayerPrefs.SetString (str [0], str [1]);
					}
				}
			}

			Modules.SaveLanguage (IDKEY);
			MenuControl.Instance.UpdateLanguage ();
		} 
		else 
		{
			loadlanguage.transform.GetChild (0).gameObject.SetActive (false);
			loadlanguage.transform.GetChild (1).gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Replaces Modules.languageLabel with the '~'-separated labels, skipping empty pieces, only
	/// when the reply has content.
	/// </summary>
	public IEnumerator GetListLanguage()
	{
		string urlListLanguage = "http://scores.example/GetListLanguage.php";

		WWW _resuilt = new WWW (urlListLanguage);
		while (!_resuilt.isDone) 
		{
			yield return new WaitForSeconds (0.1f);
		}

		if (_resuilt.text != string.Empty && _resuilt.text != "null") 
		{
			Modules.languageLabel = new List<string> ();
			string[] str = _resuilt.text.Split ('~');

			foreach (string item in str) 
			{
				if (item != string.Empty) 
				{
					Modules.languageLabel.Add (item);
				}
			}
		} 
	}
}
