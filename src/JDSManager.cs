/*
 * Wraps the App42 account service for the login, profile and in-game screens. Each method sends
 * one request along with a delegate that runs when the answer comes back. Login and registration
 * answers go to LoginMethodViewController, profile figures go straight into
 * ProfileViewController's widgets, and other answers go to the caller's callback. Failures on the
 * login screen go through ShowMessage. Achievements, points and rank are requested for the account
 * id saved in PlayerPrefs under "PlayerID".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;

/// <summary>
/// Accounts, achievements, points and subscriptions over the App42 account service. Every answer
/// arrives later on the main thread and goes to the screen or the delegate waiting for it.
/// Email accounts are named by their email, Facebook accounts by their Facebook id.
/// </summary>
public class JDSManager : IJDSManager
{
	public const string AVATAR_URL = "http://www.gravatar.com/avatar/";

	private AccountService service = new AccountService();

	public void Login(string email, string password)
	{
		service.Authenticate(email, password, delegate(User user, string error) {
			if (user == null)
				ShowMessage("Error", error);
			else
				LoginMethodViewController.Instance.LoginCallback(user);
		});
	}

	public void RegisterMail(string email, string password)
	{
		// The email fills both the account-name and email slots, and the part before the first '@'
		// goes where RegisterFacebook passes the Facebook name; a text without '@' is passed
		// whole.
		service.CreateUser(email, password, email, email.Split('@')[0], null, delegate(User user, string error) {
			if (user == null)
			{
				LoginMethodViewController.Instance.mmvc.userWantsToRegister = false;
				ShowMessage("Error", error);
			}
			else
				LoginMethodViewController.Instance.RegisterEmailCallback(user);
		});
	}

	public void LoginFacebook(string fbName, string fbEmail, string fbId)
	{
		service.GetUserByFacebookId(fbId, delegate(User user, string error) {
			LoginMethodViewController.Instance.LoginFBCallback(user, fbId, fbName, fbEmail);
		});
	}

	public void RegisterFacebook(string userId, string userName, string email)
	{
		// The account is named by the Facebook id, which is passed again as the last argument, and
		// it gets a fresh random GUID as its password.
		service.CreateUser(userId, Guid.NewGuid().ToString(), email, userName, userId, delegate(User user, string error) {
			if (user == null)
				ShowMessage("Error", error);
			else
				LoginMethodViewController.Instance.RegisterFBCallback(user);
		});
	}

	public void resetPassword(string email)
	{
		service.ResetPassword(email, delegate(string message, string error) {
			LoginMethodViewController.Instance.resetPasswordPanel.SetActive(false);
			// The panel closes either way; the text shown is the error if there is one, else the
			// service's message.
			ShowMessage(error == null ? "Reset password" : "Error", error ?? message);
		});
	}

	public void GetUser(string userName, Action<User> callback)
	{
		service.GetUser(userName, delegate(User user, string error) {
			callback(user);
		});
	}

	public void GetRolesAndExpirationDate(string userName, Action<User, DateTime, string> callback)
	{
		service.GetUserAndExpiration(userName, delegate((User, DateTime) answer, string error) {
			// A missing error becomes "OK", so the callback always gets non-null status text.
			callback(answer.Item1, answer.Item2, error ?? "OK");
		});
	}

	public void IsSubscribed(User user)
	{
		service.IsSubscribed(user.GetUserName(), delegate(bool subscribed, string error) {
			LoginMethodViewController.Instance.IsSubscribedCallback(user, subscribed);
		});
	}

	public void Suscribe(string store, DateTime purchaseDate, bool autoRenewing, DateTime expirationDate, string userId, string package, string itemId, string token, Action<string> callback)
	{
		AccountService.Subscription subscription = new AccountService.Subscription {
			store = store,
			purchaseDate = (long)DateHelper.DateTimeToUnixTimestamp(purchaseDate),
			autoRenewing = autoRenewing,
			expirationDate = (long)DateHelper.DateTimeToUnixTimestamp(expirationDate),
			package = package,
			itemId = itemId,
			token = token
		};
		// The callback gets the error if any, else the message; userId selects the account and is
		// not stored in the subscription.
		service.AddSubscription(userId, subscription, delegate(string message, string error) {
			callback(error ?? message);
		});
	}

	public void DeletePremium(string userName, Action<string> callback)
	{
		service.RevokePremium(userName, new string[] { Premium.S_FLAG, Premium.OLD_PREMIUM_FLAG }, delegate(string message, string error) {
			callback(error ?? message);
		});
	}

	/// <summary>
	/// Records the achievement for the logged-in user; a new one joins the player's achievements this game.
	/// </summary>
	public void GiveAchievement(int id, Player player)
	{
		// The account comes from PlayerPrefs, not from player; only a newly granted achievement is
		// added, so one earned earlier is not listed again.
		service.AddAchievement(PlayerPrefs.GetString("PlayerID"), id, delegate(bool isNew, string error) {
			if (isNew)
				player.achievementsThisGame.Add(id);
		});
	}

	public void giveUserPoints(int points)
	{
		service.AddPoints(PlayerPrefs.GetString("PlayerID"), points, delegate(int total, string error) {
			Debug.Log("User points=" + total + " " + error);
		});
	}

	public void getUserPoints()
	{
		service.GetPoints(PlayerPrefs.GetString("PlayerID"), delegate(int points, string error) {
			ProfileViewController profile = ProfileViewController.Instance;
			// The answer may arrive after the Profile screen is gone, so a missing screen or an
			// error leaves the widgets as they are.
			if (profile != null && error == null)
				profile.points.text = points.ToString();
		});
	}

	/// <summary>
	/// Writes the user's place among all accounts by points into the text, after a "#" when asked.
	/// </summary>
	public void getUserRank(Text rankText, bool withHash)
	{
		service.GetRank(PlayerPrefs.GetString("PlayerID"), delegate(int rank, string error) {
			// For rank 7 this gives "#7" with withHash and "7" without; on error the text is left
			// unchanged.
			if (error == null)
				rankText.text = (withHash ? "#" : string.Empty) + rank;
		});
	}

	/// <summary>
	/// Puts the unlocked icons of the Profile grid first, in id order, and dims the locked ones.
	/// </summary>
	public void getAchievemens()
	{
		service.GetAchievements(PlayerPrefs.GetString("PlayerID"), delegate(List<int> unlocked, string error) {
			ProfileViewController profile = ProfileViewController.Instance;
			if (profile == null || unlocked == null)
				return;
			// The children are copied first because SetAsFirstSibling reorders them; icons keeps
			// the original order, so icons[id] is the icon for achievement id.
			List<Transform> icons = new List<Transform>();
			foreach (Transform icon in profile.grid.transform)
				icons.Add(icon);
			// Going from the last id down leaves the unlocked icons in front in ascending order:
			// with 1 and 3 unlocked among icons 0 to 3, moving 3 gives 3,0,1,2, then moving 1
			// gives 1,3,0,2.
			for (int id = icons.Count - 1; id >= 0; id--) {
				if (unlocked.Contains(id))
					icons[id].SetAsFirstSibling();
				else
					icons[id].GetComponent<Image>().color = new Color(.3f, .3f, .3f, 1f);
			}
		});
	}

	/// <summary>
	/// The picture is the email's Gravatar.
	/// </summary>
	public void getUrlImage(string email)
	{
		// Gravatar keys a picture by the MD5 of the trimmed, lower-cased email, written as
		// lower-case hex; d=identicon asks for a generated pattern when no picture is registered.
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()));
		ProfileViewController.Instance.getUrlImageCallback(AVATAR_URL + Convert.ToHexString(hash).ToLowerInvariant() + "?d=identicon");
	}

	public void ShowMessage(string title, string message)
	{
		LoginMethodViewController login = LoginMethodViewController.Instance;
		login.mmvc.spinner.SetActive(false);
		login.errorPanel.SetActive(true);
		login.errorPanelTitle.text = title;
		login.errorText.text = message;
	}
}
