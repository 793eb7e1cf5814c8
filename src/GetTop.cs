/*
 * Drives the leaderboard's waiting and no-network panels from DBConnection.isOK, checked every
 * physics step. LoadData uploads the local high score, waits for that upload to end, then asks for
 * the top ten and the device's rank.
 */
using UnityEngine;
using System.Collections;

public class GetTop : MonoBehaviour {

	private DBConnection dbControler;
    public GameObject dbControl;
    public GameObject WatingPanel;
    public GameObject NoNetwork;

    public static GetTop Instance;

	// Use this for initialization
	void Start () 
	{
        Instance = this;
        dbControler = dbControl.GetComponent<DBConnection>();
	}

	void FixedUpdate () 
	{
		if (dbControler.isOK == "Error")
        {
            if (!NoNetwork.activeSelf)
            {
                NoNetwork.SetActive(true);
                WatingPanel.SetActive(false);
            }
		}

		if (dbControler.isOK == "Done") 
		{
			if (WatingPanel.activeSelf) {
                NoNetwork.SetActive(false);
				WatingPanel.SetActive (false);
			}
		}
	}

	public void LoadData()
	{
        WatingPanel.SetActive(true);
        NoNetwork.SetActive(false);
        if (dbControler != null)
        {
            dbControler.isOK = string.Empty;
            dbControler.UpdateHighest(PlayerPrefs.GetInt("HIGHSCORE", 0));
            StartCoroutine(GetData());
        }
        else
        {
            // Called before Start cached the component: fetch it and retry.
            dbControler = dbControl.GetComponent<DBConnection>();
            LoadData();
        }
	}

	IEnumerator GetData()
	{
		// StartCoroutine runs UpdateData to its first yield at once, so its "Wait" is cleared here
		// and the loop ends only when the upload reports "Done" or "Error".
		dbControler.isOK = string.Empty;
		while (dbControler.isOK == string.Empty) 
		{
			yield return new WaitForSeconds(0.01f);
		}

		dbControler.GetTop (10);
		dbControler.ShowRank ();
	}

	public void ReLoadData()
	{
		RemoveChild (transform, "ItemTop", "ItemRank");

		LoadData ();
	}

	/// <summary>
	/// Destroys every descendant tagged tagName except one named nameReject; a matched child's own
	/// children go with it and are not searched.
	/// </summary>
	void RemoveChild(Transform tran, string tagName, string nameReject)
	{
		foreach (Transform child in tran) 
		{
			if (child.tag == tagName && child.name != nameReject) 
			{
				Destroy (child.gameObject);	
			} 
			else 
			{
				RemoveChild (child, tagName, nameReject);
			}
		}
	}
}
