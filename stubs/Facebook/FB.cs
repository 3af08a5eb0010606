// Stand-in for the Facebook SDK (FB, FBResult, HttpMethod): only the members the game calls. A plain
// stand-in: it signs in a local identity and logs app events.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook sign-in with a local identity: FB_USER_ID, FB_USER_NAME and FB_USER_EMAIL, else one made
/// from the machine's user name. Init answers at once; app events go to the log.
/// </summary>
public static class FB
{
	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	public static void Init(Action onInitComplete, Action<bool> onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		Debug.Log("FB.Init");
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, Action<FBResult> callback)
	{
		IsLoggedIn = true;
		Debug.Log("FB.Login scope=" + scope + " as " + UserName());
		if (callback != null)
			callback(new FBResult(null, string.Empty));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		Debug.Log("FB.Logout");
	}

	/// <summary>
	/// Answers "me" queries with the local identity as JSON; any other query gets an error.
	/// </summary>
	public static void API(string query, HttpMethod method, Action<FBResult> callback)
	{
		Debug.Log("FB.API " + method + " " + query);
		FBResult result;
		if (IsLoggedIn && query.StartsWith("me"))
			result = new FBResult(null, Facebook.MiniJSON.Json.Serialize(new Hashtable { { "id", UserId() }, { "name", UserName() }, { "email", UserEmail() } }));
		else
			result = new FBResult("Not available: " + query, string.Empty);
		if (callback != null)
			callback(result);
	}

	public static void ActivateApp()
	{
		Debug.Log("FB.ActivateApp");
	}

	static string Setting(string name, string otherwise)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? otherwise : value;
	}

	static string UserName()
	{
		return Setting("FB_USER_NAME", Environment.UserName);
	}

	static string UserId()
	{
		return Setting("FB_USER_ID", "local-" + Environment.UserName);
	}

	static string UserEmail()
	{
		return Setting("FB_USER_EMAIL", Environment.UserName + "@" + Environment.MachineName);
	}

	/// <summary>
	/// App events, written to the log.
	/// </summary>
	public static class AppEvents
	{
		public static void LogEvent(string logEvent, float valueToSum = 0, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.AppEvents.LogEvent " + logEvent + " value=" + valueToSum + " " + Facebook.MiniJSON.Json.Serialize(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.AppEvents.LogPurchase " + logPurchase + " " + currency + " " + Facebook.MiniJSON.Json.Serialize(parameters));
		}
	}
}

/// <summary>
/// The answer to a Facebook call: Error is null on success, Text holds the data.
/// </summary>
public class FBResult
{
	public string Error { get; private set; }
	public string Text { get; private set; }

	public FBResult(string error, string text)
	{
		Error = error;
		Text = text;
	}
}

/// <summary>
/// The HTTP method of a Graph API call.
/// </summary>
public enum HttpMethod
{
	GET
}
