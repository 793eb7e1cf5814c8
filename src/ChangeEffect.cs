/*
 * Drives page transitions through Animator triggers and can show an interstitial from the
 * ADSController singleton between a closing page and what follows. ChangePage fades out, waits
 * half a second, then either shows a ready ad and loads the scene two seconds later, or loads it
 * at once; an empty scene name quits the application instead of loading.
 */
using UnityEngine;
using System.Collections;

public class ChangeEffect : MonoBehaviour {
	public Animator EffectAni;

	public void OpenPage()
	{
		this.EffectAni.SetTrigger("OpenPage");
	}

	public void ClosePage(bool alowADS)
	{
		this.EffectAni.SetTrigger ("ClosePage");
		if (alowADS) 
		{
			StartCoroutine (WaitShowADS ());
		}
	}

	public void ChangePage(string nameLevel, bool showADS, bool alowFade)
	{
		if (alowFade) 
		{
			this.ClosePage (false);
		}

		StartCoroutine (LoadLevel (nameLevel, showADS));
	}

	public void OpenBlur()
	{
		this.EffectAni.SetTrigger ("BlurOpen");
	}

	public void CloseBlur()
	{
		this.EffectAni.SetTrigger ("BlurClose");
	}

	/// <summary>
	/// The half-second wait lets the close animation play; with no ad controller or no ready
	/// interstitial the page reopens immediately, so it never stays closed.
	/// </summary>
	IEnumerator WaitShowADS()
	{
		yield return new WaitForSeconds (0.5f);

		if (ADSController.ADS != null) 
		{
			if (ADSController.ADS.AvailibleIntertitial ()) 
			{
				ADSController.ADS.ShowIntertitial ();
				StartCoroutine (WaitClosedADS ());
			} 
			else
			{
				this.OpenPage ();
			}
		} 
		else 
		{
			this.OpenPage ();
		}
	}

	/// <summary>
	/// Reopens after a fixed second, without waiting for any ad-closed event.
	/// </summary>
	IEnumerator WaitClosedADS()
	{
		yield return new WaitForSeconds (1f);

		this.OpenPage ();
	}

	IEnumerator LoadLevel(string nameLevel, bool alowADS)
	{
		yield return new WaitForSeconds (0.5f);

		if (alowADS) 
		{
			if (ADSController.ADS != null) 
			{
				if (nameLevel == string.Empty) 
				{
					Application.Quit ();
				} 
				else 
				{
					if (ADSController.ADS.AvailibleIntertitial ()) 
					{
						ADSController.ADS.ShowIntertitial();
						StartCoroutine(WaitClosedADS(nameLevel));
					}
					else
					{
						Application.LoadLevel (nameLevel);
					}
				}
			} 
			else 
			{
				if (nameLevel == string.Empty) 
				{
					Application.Quit ();
				} 
				else 
				{
					Application.LoadLevel (nameLevel);
				}
			}
		} 
		else 
		{
			// With ads off this calls the private one-argument overload, which also treats an
			// empty name as quit.
			this.ChangePage (nameLevel);
		}
	}

	IEnumerator WaitClosedADS(string nameLevel)
	{
		yield return new WaitForSeconds (2f);

		this.ChangePage (nameLevel);
	}

	void ChangePage(string nameLevel)
	{
		if (nameLevel != string.Empty) 
		{
			Application.LoadLevel (nameLevel);
		} 
		else 
		{
			Application.Quit ();
		}
	}

	/// <summary>
	/// True when this object's Image is disabled, or when animator layer 0 sits in
	/// "ChangePageBlurOpenIdle"; any other state with the Image enabled counts as still moving.
	/// </summary>
	public bool IsDone()
	{
		if (transform.GetComponent<UnityEngine.UI.Image>().enabled)
		{
			if(!EffectAni.GetCurrentAnimatorStateInfo(0).IsName("ChangePageBlurOpenIdle"))
				return false;
		}
		return true;
	}
}
