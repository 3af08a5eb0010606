/*
 * Declares account operations: email login and registration, Facebook registration, a subscription
 * check for a user and an image URL lookup by email.
 */
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp.user;

public interface IJDSManager
{
	void Login(string email, string password);
	void RegisterMail(string email, string password);
	void RegisterFacebook(string userId, string userName, string email);
	void IsSubscribed(User user);
	void getUrlImage(string email);
}
