/*
 * Builds share, pin and mail URLs for several public services and opens them with
 * Application.OpenURL. Most methods percent-escape every argument through EscapeURL, while
 * ShareScoreOnFB passes the app ID, link and picture as given and only replaces spaces in its text
 * fields.
 */
using System.Text;
using UnityEngine;

public class ShareController
{
	public static void ShareScoreOnFB(string AppID, string LinkAPP, string PictureUrl, string Info, string Title, string Description)
	{
		Application.OpenURL ("https://www.facebook.com/dialog/feed?app_id=" + AppID + "&link=" + LinkAPP + "&picture=" + PictureUrl + "&name=" + ReplaceSpace (Info) + "&caption=" + ReplaceSpace (Title) + "&description=" + ReplaceSpace (Description) + "&redirect_uri=https://facebook.com/");
	}

	public static void ShareFacebook(string message)
	{
		message = EscapeURL(message);
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + message);
	}
	
	public static void ShareTwitter(string tweet)
	{
		tweet = EscapeURL(tweet);
		Application.OpenURL("https://twitter.com/home?status=" + tweet);
	}
	
	public static void ShareGooglePlus(string message)
	{
		message = EscapeURL(message);
		Application.OpenURL("https://plus.google.com/share?url=" + message);
	}
	
	public static void ShareLinkedIn(string message, string title, string summary = "", string source = "")
	{
		message = EscapeURL(message);
		title = EscapeURL(title);
		summary = EscapeURL(summary);
		source = EscapeURL(source);
		
		StringBuilder builder = new StringBuilder("https://www.linkedin.com/shareArticle?mini=true");

		builder.Append("&url=" + message);
		builder.Append("&title=" + title);
		
		// Optional parameters default to empty, which stays empty after escaping, so leaving them
		// out drops them from the URL.
		if (summary != string.Empty)
			builder.Append("&summary=" + summary);
		if (source != string.Empty)
			builder.Append("&source=" + source);

		Application.OpenURL(builder.ToString());
	}

	public static void SharePinterest(string image, string source, string description = "")
	{
		image = EscapeURL(image);
		source = EscapeURL(source);
		description = EscapeURL(description);
		
		StringBuilder builder = new StringBuilder("https://pinterest.com/pin/create/button/?");

		builder.Append("&url=" + image);
		builder.Append("&media=" + source);
		if (description != string.Empty)
			builder.Append("&description=" + description);
		
		Application.OpenURL(builder.ToString());
	}


	public static void SendEmail(string receiver, string subject, string body, string cc = "", string bcc = "")
	{
		receiver = EscapeURL(receiver);
		subject = EscapeURL(subject);
		body = EscapeURL(body);
		cc = EscapeURL(cc);
		bcc = EscapeURL(bcc);
		
		StringBuilder builder = new StringBuilder("mailto:");

		// Subject and body are always appended, even when empty; cc and bcc only when given.
		builder.Append(receiver + "?");
		builder.Append("subject=" + subject);
		builder.Append("&body=" + body);
		if (cc != string.Empty)
			builder.Append("&cc=" + cc);
		if (bcc != string.Empty)
			builder.Append("&bcc=" + bcc);

		Application.OpenURL(builder.ToString());
	}

	private static string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	static string ReplaceSpace(string val)
	{
		// Only spaces are encoded; other reserved characters pass through as they are.
		return val.Replace (" ", "%20");
	}
}
