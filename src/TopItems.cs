/*
 * Fills one leaderboard row from its ItemTop data when the row starts, or again through ReStart,
 * formatting the score and tinting the rank background.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopItems : MonoBehaviour {

	public Image backgroundIndex;
	public Text index;
	public Text Name;
	public Text BestScore;

	[HideInInspector]
	public ItemTop _itemTop;

	// Use this for initialization
	void Start () 
	{
		if (_itemTop != null) 
		{
			index.text = _itemTop.index.ToString ();
			Name.text = _itemTop.Name;

			if (_itemTop.BestScore >= 1000) 
			{
				// Dot-separated thousands, e.g. 1234567 becomes "1.234.567"; smaller scores are
				// rounded to whole numbers.
				BestScore.text = _itemTop.BestScore.ToString ("0,###", System.Globalization.CultureInfo.InvariantCulture).Replace (",", ".");
			} 
			else 
			{
				BestScore.text = _itemTop.BestScore.ToString ("0");
			}

			// Ranks 1 to 3 get orange-to-yellow half-transparent tints, all others white.
			switch (_itemTop.index) 
			{
				case 1:
					backgroundIndex.color = new Color (1f, 0.5f, 0f, 0.5f);
					break;
				case 2:
					backgroundIndex.color = new Color (1f, 0.75f, 0f, 0.5f);
					break;
				case 3:
					backgroundIndex.color = new Color (1f, 1f, 0f, 0.5f);
					break;
				default:
					backgroundIndex.color = new Color (1f, 1f, 1f, 0.5f);
					break;
			}

			// Ranks of 100 or more show "?".
			if (_itemTop.index >= 100) 
			{
				index.text = "?";
			}
		}
	}

	public void ReStart()
	{
		Start ();
	}
}

[System.Serializable]
public class ItemTop
{
	public int index;
	public string Name;
	public float BestScore;
}
