// Stand-in for the App42 (ShepHertz) sign-in/account service: only the calls JDSManager makes.
// Accounts, points, achievements and subscriptions live in one JSON file shared by every client on
// this machine (env APP42_STORE, default app42_store.json in the system temp folder). It holds no
// roles: every user it answers has an empty role list. Addresses and user names match whatever their case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace com.shephertz.app42.paas.sdk.csharp
{
	/// <summary>
	/// Answers like a network service: the work runs in the background and the answer (result, error
	/// message or null) is delivered on the main thread at the next frame.
	/// </summary>
	public class AccountService
	{
		public static string StorePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("APP42_STORE");
				return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "app42_store.json") : path;
			}
		}

		public class Subscription
		{
			public string store;
			public long purchaseDate;
			public bool autoRenewing;
			public long expirationDate;
			public string package;
			public string itemId;
			public string token;
		}

		class Account
		{
			public string userName;
			public string passwordHash;
			public string email;
			public string firstName;
			public string facebookId;
			public int points;
			public List<int> achievements = new List<int>();
			public List<Subscription> subscriptions = new List<Subscription>();
		}

		static readonly object processLock = new object();
		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public void CreateUser(string userName, string password, string email, string firstName, string facebookId, Action<User, string> answer)
		{
			Answer(accounts => {
				if (accounts.ContainsKey(userName) || accounts.Values.Any(a => SameEmail(a.email, email)))
					throw new App42Exception("The email " + email + " is already registered");
				Account account = new Account { userName = userName, passwordHash = Hash(password), email = email, firstName = firstName, facebookId = facebookId };
				accounts[userName] = account;
				return ToUser(account);
			}, answer);
		}

		public void Authenticate(string userName, string password, Action<User, string> answer)
		{
			Answer(accounts => {
				Account account = Find(accounts, userName);
				if (account.passwordHash != Hash(password))
					throw new App42Exception("Wrong password");
				return ToUser(account);
			}, answer);
		}

		public void GetUser(string userName, Action<User, string> answer)
		{
			Answer(accounts => ToUser(Find(accounts, userName)), answer);
		}

		/// <summary>The user is null when no account has that Facebook id.</summary>
		public void GetUserByFacebookId(string facebookId, Action<User, string> answer)
		{
			Answer(accounts => ToUser(accounts.Values.FirstOrDefault(a => a.facebookId == facebookId)), answer);
		}

		/// <summary>Sets a new password and "mails" it (written to the console).</summary>
		public void ResetPassword(string email, Action<string, string> answer)
		{
			Answer(accounts => {
				Account account = accounts.Values.FirstOrDefault(a => SameEmail(a.email, email));
				if (account == null)
					throw new App42Exception("No account is registered with " + email);
				string password = Guid.NewGuid().ToString("N").Substring(0, 8);
				account.passwordHash = Hash(password);
				Console.WriteLine("[App42] mail to " + account.email + ": your new password is " + password);
				return "A new password was sent to " + account.email;
			}, answer);
		}

		/// <summary>The user and the latest expiration date of its subscriptions (DateTime.MinValue if none).</summary>
		public void GetUserAndExpiration(string userName, Action<(User, DateTime), string> answer)
		{
			Answer(accounts => {
				Account account = Find(accounts, userName);
				long expiration = account.subscriptions.Count == 0 ? long.MinValue : account.subscriptions.Max(s => s.expirationDate);
				return (ToUser(account), expiration == long.MinValue ? DateTime.MinValue : DateTimeOffset.FromUnixTimeSeconds(expiration).UtcDateTime);
			}, answer);
		}

		public void IsSubscribed(string userName, Action<bool, string> answer)
		{
			Answer(accounts => Find(accounts, userName).subscriptions.Any(s => s.expirationDate > DateTimeOffset.UtcNow.ToUnixTimeSeconds()), answer);
		}

		public void AddSubscription(string userName, Subscription subscription, Action<string, string> answer)
		{
			Answer(accounts => {
				Find(accounts, userName).subscriptions.Add(subscription);
				return "Subscription " + subscription.itemId + " saved";
			}, answer);
		}

		/// <summary>Removes the user's subscriptions (it holds no roles to remove).</summary>
		public void RevokePremium(string userName, string[] roles, Action<string, string> answer)
		{
			Answer(accounts => {
				Account account = Find(accounts, userName);
				account.subscriptions.Clear();
				return "Premium deleted for " + userName;
			}, answer);
		}

		/// <summary>True when the achievement is new for the user.</summary>
		public void AddAchievement(string userName, int id, Action<bool, string> answer)
		{
			Answer(accounts => {
				Account account = Find(accounts, userName);
				if (account.achievements.Contains(id))
					return false;
				account.achievements.Add(id);
				return true;
			}, answer);
		}

		public void GetAchievements(string userName, Action<List<int>, string> answer)
		{
			Answer(accounts => new List<int>(Find(accounts, userName).achievements), answer);
		}

		public void AddPoints(string userName, int points, Action<int, string> answer)
		{
			Answer(accounts => Find(accounts, userName).points += points, answer);
		}

		public void GetPoints(string userName, Action<int, string> answer)
		{
			Answer(accounts => Find(accounts, userName).points, answer);
		}

		/// <summary>1 + the number of accounts with more points.</summary>
		public void GetRank(string userName, Action<int, string> answer)
		{
			Answer(accounts => {
				int points = Find(accounts, userName).points;
				return 1 + accounts.Values.Count(a => a.points > points);
			}, answer);
		}

		static Account Find(Dictionary<string, Account> accounts, string userName)
		{
			Account account;
			if (userName == null || !accounts.TryGetValue(userName, out account))
				throw new App42Exception("No account is registered with " + userName);
			return account;
		}

		static User ToUser(Account account)
		{
			if (account == null)
				return null;
			User user = new User { userName = account.userName, email = account.email };
			user.GetProfile().firstName = account.firstName;
			return user;
		}

		static bool SameEmail(string a, string b)
		{
			return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		static string Hash(string password)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
		}

		/// <summary>Runs the request against the store file in the background and posts the answer.</summary>
		static void Answer<T>(Func<Dictionary<string, Account>, T> request, Action<T, string> answer)
		{
			Thread worker = new Thread(delegate() {
				T result = default(T);
				string error = null;
				try
				{
					result = WithStore(request);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				UnityEngine.Host.Post(() => answer(result, error));
			});
			worker.IsBackground = true;
			worker.Start();
		}

		/// <summary>Opens the store file exclusively (other clients wait), reads it, runs the request, writes it back.</summary>
		static T WithStore<T>(Func<Dictionary<string, Account>, T> request)
		{
			lock (processLock)
			{
				FileStream file = null;
				while (file == null)
				{
					try
					{
						file = new FileStream(StorePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
					}
					catch (IOException)
					{
						Thread.Sleep(20);
					}
				}
				using (file)
				{
					Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
					if (file.Length > 0)
						accounts = new Dictionary<string, Account>(JsonSerializer.Deserialize<Dictionary<string, Account>>(file, jsonOptions), StringComparer.OrdinalIgnoreCase);
					T result = request(accounts);
					file.SetLength(0);
					JsonSerializer.Serialize(file, accounts, jsonOptions);
					return result;
				}
			}
		}
	}

	/// <summary>
	/// A refused request; its message is the service's answer.
	/// </summary>
	public class App42Exception : Exception
	{
		public App42Exception(string message) : base(message)
		{
		}
	}
}
