/*
 * Holds at most one pending scene message, one secondary scene message and one instant message in
 * static fields, and turns deeplink URLs and push payloads into MessageInfo objects. Each Add call
 * replaces the stored message of its kind, so an unread earlier one is lost; the Clear methods
 * null the current scene and instant slots. The parsers split the input into key=value pairs, map
 * a recognised key to an InstantMessageType and value, and return null when no pair counts as
 * content.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Messenger
{
	private static Messenger.SceneMessage currentSceneMessage;

	/// <summary>
	/// Public and writable from outside; AddSecondarySceneMessage overwrites it and no Clear method
	/// here resets it.
	/// </summary>
	public static Messenger.SceneMessage SecondarySceneMessage;

	private static Messenger.InstantMessage currentInstantMessage = null;

	public class SceneMessage
	{
		public SceneMessageType type;
		public int value;
		public string strValue;

		/// <summary>
		/// Starts false and nothing in this class sets it.
		/// </summary>
		public bool handled = false; 
	}

	public class InstantMessage
	{
		public InstantMessageType type;
		public string value;

		/// <summary>
		/// Returns 0 when parsing fails for any reason, including a null or non-numeric value, so a
		/// result of 0 is ambiguous.
		/// </summary>
		public int GetIntValue ()
		{
			try {
				return int.Parse (value);
			} catch (System.Exception) {
				return 0;
			}
		}
	}

	public static Messenger.SceneMessage CurrentSceneMessage {
		get { return currentSceneMessage; }
	}

	public static Messenger.InstantMessage CurrentInstantMessage {
		get { return currentInstantMessage; }
	}

	public static void AddSceneMessage (SceneMessageType msgType, int value)
	{
		// A new object each time, so strValue stays null and an earlier handled flag does not
		// carry over.
		currentSceneMessage = new SceneMessage ();
		currentSceneMessage.type = msgType;
		currentSceneMessage.value = value;
	}

	public static void AddSecondarySceneMessage (SceneMessageType msgType, int value = 0)
	{
		SecondarySceneMessage = new SceneMessage ();
		SecondarySceneMessage.type = msgType;
		SecondarySceneMessage.value = value;
	}

	public static void AddSceneMessage (SceneMessageType msgType)
	{
		currentSceneMessage = new SceneMessage ();
		currentSceneMessage.type = msgType;
		currentSceneMessage.value = 0;
	}

	public static void AddSceneMessage (SceneMessageType msgType, string value)
	{
		currentSceneMessage = new SceneMessage ();
		currentSceneMessage.type = msgType;
		currentSceneMessage.strValue = value;
	}

	public static void AddInstantMessage (InstantMessageType msgType, string value)
	{
		Debug.Log ("adding instant msg t: " + msgType + " v: " + value);
		currentInstantMessage = new InstantMessage ();
		currentInstantMessage.type = msgType;
		currentInstantMessage.value = value;
	}

	public static void ClearSceneMessage ()
	{
		currentSceneMessage = null;
	}

	public static void ClearInstantMessage ()
	{
		currentInstantMessage = null;
	}
}

public class MessageInfo
{
	private const string CLICKID = "click_id";
	private const string LINKID = "link_id";

	private const string PACK = "p";
	private const string CAT = "c";
	private const string OFFER = "o";
	private const string NEWS = "n";
	private const string GIFT = "g";
	private const string RATE = "r";

	public string clickId;
	public string linkId;

	public InstantMessageType type;

	public string value;

	public MessageInfo ()
	{
	}

	/// <summary>
	/// Logs the fields and returns the default object text, not the field values.
	/// </summary>
	public override string ToString ()
	{
		Debug.Log ("t: " + type + ", v: " + value + ", c: " + clickId + ", l: " + linkId);
		return base.ToString ();
	}

	public static MessageInfo FromDeeplinkUrl (string url)
	{
		url = WWW.UnEscapeURL (url);
		MessageInfo info = new MessageInfo ();

		string[] splitUrl = url.Split (new char[]{ '?' });
		string parameters = string.Empty;

		// Later pieces are joined with nothing between them, so 'x?a=1?b=2' gives the query
		// 'a=1b=2'.
		if (splitUrl.Length > 2) {
			for (int i = 1; i < splitUrl.Length; i++) {
				parameters += splitUrl [i];
			}
		} else if (splitUrl.Length == 2) {
			parameters = splitUrl [1];
		} else {
			return null;
		}

		//Setup Dictionary
		Dictionary<string, string> parametersDictionary = new Dictionary<string, string> ();

		// get all the parameters
		string[] parts = parameters.Split (new char[]{ '&' });
		for (int i = 0; i < parts.Length; i++) {

			// Extra '=' signs are dropped: 'g=ab=c' gives key g and value 'abc'. A repeated key
			// makes Dictionary.Add throw ArgumentException.
			string[] keyValue = parts [i].Split (new char[]{ '=' });

			if (keyValue.Length == 1)
				parametersDictionary.Add (keyValue [0], string.Empty);
			else if (keyValue.Length == 2)
				parametersDictionary.Add (keyValue [0], keyValue [1]);
			else {
				string val = string.Empty;
				for (int j = 1; j < keyValue.Length; j++) {
					val += keyValue [j];
				}
				parametersDictionary.Add (keyValue [0], val);
			}
		}

		bool hasContent = false;
		// Proccess each parameter
		foreach (KeyValuePair<string,string> pair in parametersDictionary) {
			if (pair.Key.Equals (CLICKID)) {
				info.clickId = pair.Value;
			} else if (pair.Key.Equals (LINKID)) {
				info.linkId = pair.Value;
			} else if (pair.Key.Equals (PACK)) {
				// int.Parse throws FormatException on a non-numeric pack id; only ids above 0
				// count as content.
				int val = int.Parse (pair.Value);
				info.value = pair.Value;
				info.type = InstantMessageType.Pack;
				hasContent = val > 0;
			} else if (pair.Key.Equals (CAT)) {
				int val;
				bool success = int.TryParse (pair.Value, out val);
				info.value = pair.Value;
				info.type = InstantMessageType.Category;
				// A category may be a name or a number: 'c=nature' and 'c=5' count, while 'c=0',
				// 'c=-1' and an empty 'c=' do not.
				hasContent = !string.IsNullOrEmpty (pair.Value) && (!success || val > 0);
			} else if (pair.Key.Equals (OFFER)) {
				info.value = pair.Value;
				info.type = InstantMessageType.Offer;
				hasContent = true;
			} else if (pair.Key.Equals (RATE)) {
				info.type = InstantMessageType.RateApp;
				hasContent = true;
			} else if (pair.Key.Equals (NEWS)) {
				info.type = InstantMessageType.News;
				hasContent = true;
			} else if (pair.Key.Equals (GIFT) && !string.IsNullOrEmpty (pair.Value)) {
				info.value = pair.Value;
				info.type = InstantMessageType.Gift;
				hasContent = true;
			}
		}

		if (hasContent)
			return info;
		
		return null;
	}

	/// <summary>
	/// Same pair rules as FromDeeplinkUrl without the '?' split, but link_id alone counts as
	/// content, click_id is ignored and a category must parse as an int above 0, or int.Parse
	/// throws.
	/// </summary>
	public static MessageInfo FromPushData (string data)
	{
		data = WWW.UnEscapeURL (data);
		MessageInfo info = new MessageInfo ();

		if (string.IsNullOrEmpty (data)) {
			return null;
		}

		// Setup Dictionary
		Dictionary<string, string> parametersDictionary = new Dictionary<string, string> ();

		string[] parts = data.Split (new char[]{ '&' });
		for (int i = 0; i < parts.Length; i++) {

			string[] keyValue = parts [i].Split (new char[]{ '=' });

			if (keyValue.Length == 1)
				parametersDictionary.Add (keyValue [0], string.Empty);
			else if (keyValue.Length == 2)
				parametersDictionary.Add (keyValue [0], keyValue [1]);
			else {
				string val = string.Empty;
				for (int j = 1; j < keyValue.Length; j++) {
					val += keyValue [j];
				}
				parametersDictionary.Add (keyValue [0], val);
			}
		}

		bool hasContent = false;
		foreach (KeyValuePair<string,string> pair in parametersDictionary) {
			if (pair.Key.Equals (LINKID)) {
				info.linkId = pair.Value;
				hasContent = true;
			} else if (pair.Key.Equals (PACK)) {
				int val = int.Parse (pair.Value);
				info.value = pair.Value;
				info.type = InstantMessageType.Pack;
				hasContent = val > 0;
			} else if (pair.Key.Equals (CAT)) {
				int val = int.Parse (pair.Value);
				info.value = pair.Value;
				info.type = InstantMessageType.Category;
				hasContent = val > 0;
			} else if (pair.Key.Equals (OFFER)) {
				info.value = pair.Value;
				info.type = InstantMessageType.Offer;
				hasContent = true;
			} else if (pair.Key.Equals (RATE)) {
				info.type = InstantMessageType.RateApp;
				hasContent = true;
			} else if (pair.Key.Equals (NEWS)) {
				info.type = InstantMessageType.News;
				hasContent = true;
			} else if (pair.Key.Equals (GIFT) && !string.IsNullOrEmpty (pair.Value)) {
				info.value = pair.Value;
				info.type = InstantMessageType.Gift;
				hasContent = true;
			}
		}

		if (hasContent)
			return info;
		
		return null;
	}
}

public enum SceneMessageType
{
	Pack,
	Category,
	Gift,
	News,
	FailedPacks,
	FailedLoadGameboardPicture,
	InProgressTab,
	OwnTabFromGame,
	OwnTabFromCamera,
	Terms
}

public enum InstantMessageType
{
	NONE,
	Pack,
	Category,
	Offer,
	RateApp,
	News,
	Gift
}
