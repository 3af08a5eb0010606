/*
 * Runs the main menu: it opens and closes the play, sound, login and error panels, sends the
 * player to offline play, online play or the profile, and keeps the premium and VIP widgets
 * matched to locally stored flags. Player identity and purchase state live in PlayerPrefs. Start
 * reads them, the logout and reset methods clear them, and each of these redraws the widgets
 * through RefreshPremiumUI. On the first Start in the process, and when a browser supplies a user
 * id, VerifyPlayerPrefs checks connectivity and fetches the user from the server for the login
 * controller. Online actions check connectivity first and show a localized error panel if it
 * fails.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using System;
using com.shephertz.app42.paas.sdk.csharp.user;
using System.Collections.Generic;
using System.Text;
using Facebook;
using System.Net;

public class MainMenuViewController : MonoBehaviour, IFocusable
{
	/// <summary>
	/// Searches the scene on every access instead of caching, so it returns null when no menu
	/// controller is loaded.
	/// </summary>
	public static MainMenuViewController Instance
	{
		get { return FindObjectOfType(typeof(MainMenuViewController)) as MainMenuViewController; }
	}

	public GameObject darkBG;
	public GameObject popUp;
	public GameObject soundPanel;
	public Toggle showDiceToggle;
	public Text userName;
	public LoginMethodViewController loginMethodViewController;
	public bool userWantsToPlayOnline = false;
	public bool userWantsToSeeProfile = false;
	public bool userWantsToRegister = false;
	
	public GameObject spinner;
	public GameObject logged;

	public GameObject subscriptionPanel;
	public GameObject PremiumButton;
	public GameObject VIPButton;
	public GameObject VIPRibbon;
	public GameObject VIPIconInName;
	public GameObject normalLogo;
	public GameObject PremiumLogo;
	public GameObject restorePurchasesButton;
	public GameObject tutorial;

	public GameObject Ad;

	/// <summary>
	/// Static, so it keeps its value across scene loads: only the first Start after launch runs the
	/// server check, and later returns to the menu skip it.
	/// </summary>
	private static bool refreshFromServer = true;

	public void Play()
	{
		darkBG.SetActive(true);
		popUp.SetActive(true);
	}
	
	

	public void ShowSoundPanel()
	{
		darkBG.SetActive(true);
		soundPanel.SetActive(true);
	}
	
	public void HideSoundPanel()
	{
		darkBG.SetActive(false);
		soundPanel.SetActive(false);
	}
	
	/// <summary>
	/// Works as a back action that closes the topmost open layer, checked in the order error,
	/// register, login method, play popup. Only when none is open does it record the session
	/// duration and quit. Example: with the register panel and the popup both open, the first call
	/// closes the register panel and the second closes the popup.
	/// </summary>
	public void Close()
	{
		if(loginMethodViewController.errorPanel.activeInHierarchy)
		{
			loginMethodViewController.errorPanel.SetActive(false);
			darkBG.SetActive(false);
		}
		else if(loginMethodViewController.registerPanel.activeInHierarchy)
		{
			loginMethodViewController.registerPanel.SetActive(false);
			darkBG.SetActive(false);
		}
		else if(loginMethodViewController.loginMethodPanel.activeInHierarchy)
		{
			loginMethodViewController.loginMethodPanel.SetActive(false);
			darkBG.SetActive(false);
		}
		else if(popUp.activeInHierarchy)
		{
			darkBG.SetActive(false);
			popUp.SetActive(false);
		}
		else
		{
			Debug.Log("Quit app");
            Widow.Analytics.Analytics.SessionDuration(new Widow.Analytics.AnalyticsBuilder());
			Application.Quit();
		}
	}

	void Start()
	{		
		FocusController.Instance.Push(this);
		
		// Stored Unix timestamps are converted to dates for the log and the token is masked;
		// double.Parse throws if a stored timestamp is not numeric.
		Debug.Log("PlayerID="+PlayerPrefs.GetString("PlayerID") + " Pr=" + PlayerPrefs.GetInt(Premium.PREMIUM_FLAG) + " Exp=" + PlayerPrefs.GetString(Premium.EXPIRATION_DATE) + " (" + (PlayerPrefs.HasKey(Premium.EXPIRATION_DATE) ? DateHelper.UnixTimeStampToDateTime(double.Parse(PlayerPrefs.GetString(Premium.EXPIRATION_DATE))).ToString() : string.Empty) + ") PurchaseDate=" + PlayerPrefs.GetString("PurchaseDate") + " (" + (PlayerPrefs.HasKey("PurchaseDate") ? DateHelper.UnixTimeStampToDateTime(double.Parse(PlayerPrefs.GetString("PurchaseDate"))).ToString() : string.Empty) + ") SubscriptionId=" + PlayerPrefs.GetString("SubscriptionId") + " Token=" + (PlayerPrefs.HasKey("Token") ? "***" : string.Empty));

		// Runs on every menu start, so at most one object with each of these tags is left alive.
		LeaveOnlyOneObjectWithTag("SoundCamera");
		LeaveOnlyOneObjectWithTag("SoundManager");
		LeaveOnlyOneObjectWithTag("AchievementManager");
		LeaveOnlyOneObjectWithTag("Analytics");

		
		// Drawn before the login check, so the premium widgets reflect local flags even when
		// offline.
		RefreshPremiumUI();
		
		if(PlayerPrefs.HasKey("PlayerID"))
		{
            AnalyticsManager.instance.SetUserId(PlayerPrefs.GetString("PlayerID"));
			logged.SetActive(true);
			userName.text = PlayerPrefs.GetString("PlayerName");
			
		}
		if(refreshFromServer)
		{
			refreshFromServer = false;
			VerifyPlayerPrefs();
		}
	}

	/// <summary>
	/// Three states, checked in order. A subscription shows the VIP ribbon, the name icon and the
	/// premium logo with every purchase button hidden. Premium without a subscription ends with the
	/// premium logo and no purchase buttons. Otherwise the normal logo shows, and the premium and
	/// restore buttons appear only once UnibillInitializer reports ready.
	/// </summary>
	public void RefreshPremiumUI()
	{

		if(Premium.HasSubscription())
		{
			VIPButton.SetActive(false);
			VIPRibbon.SetActive(true);
			VIPIconInName.SetActive(true);
			PremiumButton.SetActive(false);
			normalLogo.SetActive(false);
			PremiumLogo.SetActive(true);
			restorePurchasesButton.SetActive(false);
		}
		else if(Premium.HasPremium())
		{
			VIPButton.SetActive(UnibillInitializer.IsReady());
			VIPRibbon.SetActive(false);
			VIPIconInName.SetActive(false);
			PremiumButton.SetActive(false);
			normalLogo.SetActive(false);
			PremiumLogo.SetActive(true);
			
			restorePurchasesButton.SetActive(UnibillInitializer.IsReady());
			VIPButton.SetActive(false);
			restorePurchasesButton.SetActive(false);
			
		}
		else
		{
			VIPRibbon.SetActive(false);
			VIPIconInName.SetActive(false);
			
			VIPButton.SetActive(false);

			PremiumButton.SetActive(UnibillInitializer.IsReady());
			restorePurchasesButton.SetActive(UnibillInitializer.IsReady());

			normalLogo.SetActive(true);
			PremiumLogo.SetActive(false);

		}
	}

	/// <summary>
	/// Does nothing when offline or when no PlayerID is stored. Otherwise it shows the spinner and
	/// requests the user, and GetUserCallback receives the result. ConnectedToInternet makes a
	/// blocking request, so this call can stall for up to its 7-second timeout.
	/// </summary>
	public void VerifyPlayerPrefs()
	{
		if(ConnectedToInternet())
		{
			if(PlayerPrefs.HasKey("PlayerID"))
			{
				spinner.SetActive(true);
				
				JDSManager gm = new JDSManager();
				gm.GetUser(PlayerPrefs.GetString("PlayerID"), new System.Action<User>(GetUserCallback));
			}
		}
	}

	/// <summary>
	/// Coroutine for a browser build. It asks the host page to load its session, waits one frame,
	/// then has the page send window.userid to SetUserIdFromBrowser on this object through
	/// SendMessage.
	/// </summary>
	public IEnumerator ResolveWebBrowserVariables()
	{
		Debug.Log("ResolveWebBrowserVariables");
		
		spinner.SetActive(true);
		Application.ExternalCall("parent.loadUserSession");			
		yield return null;
		Application.ExternalEval("UnityObject2.instances[0].getUnity().SendMessage('MainMenuViewController', 'SetUserIdFromBrowser', window.userid);");
	}

	/// <summary>
	/// Stores whatever id arrives without checking it, then verifies it against the server.
	/// </summary>
	public void SetUserIdFromBrowser(string userID)
	{		
		Debug.Log("USER ID: " + userID);
		
		PlayerPrefs.SetString("PlayerID", userID);
		
		VerifyPlayerPrefs();
	}
	
	public void MoreGames()
	{
		Ad.SetActive(true);
	}
	
	/// <summary>
	/// Clears stored user data, ends the Facebook session only if the SDK is initialized, hides the
	/// logged-in badge, and resets the premium flags before redrawing.
	/// </summary>
	public void CloseSession()
	{
		LoginMethodViewController.CleanUserDataFromPlayerPrefs();
		if(FB.IsInitialized)
			FB.Logout();

		logged.SetActive(false);

		Premium.CleanSubscriptionAndPremiumFlags();
		RefreshPremiumUI();
	}
	
	/// <summary>
	/// Receives the user requested by VerifyPlayerPrefs; a null user leaves the menu unchanged.
	/// </summary>
	public  void GetUserCallback(User user)
	{
		if(user != null)
			loginMethodViewController.checkLocked(user);
		
	}


	/// <summary>
	/// Keeps element 0 of the found array and destroys the rest; with zero or one match nothing
	/// happens.
	/// </summary>
	private void LeaveOnlyOneObjectWithTag(string tag)
	{
		var objs = GameObject.FindGameObjectsWithTag(tag);
		if(objs.Length > 1)
		{
			for(int i=1;i<objs.Length;i++)
				Destroy(objs[i]);
		}
	}
	
	/// <summary>
	/// Set by PlayOffline and never cleared in this class, so PlayOnline does nothing for the rest
	/// of this menu instance's life.
	/// </summary>
	bool goingToOfflineGame = false;
	
	/// <summary>
	/// Ignored while the login method panel is open. A save file with content resumes that game;
	/// otherwise the game options scene loads.
	/// </summary>
	public void PlayOffline()
	{
		if(loginMethodViewController.loginMethodPanel.activeSelf) return;
		
		goingToOfflineGame = true;
		
		string jsonString = ReadContents();
		
		if(!jsonString.Equals(string.Empty))
		{
			Hashtable hashGame = MiniJsonExtensions.hashtableFromJson(jsonString);
			
			Data.Instance.SetSavedGameAndStart(hashGame);
		}
		else
		{
			Application.LoadLevel("GameOptions");
		}
	}

	/// <summary>
	/// Returns the whole save file text, or an empty string when the file is missing. An existing
	/// empty file also gives an empty string, which PlayOffline treats as no save.
	/// </summary>
	string ReadContents()
	{
		if(!File.Exists(Application.persistentDataPath + "/tegsavegame.teg"))
			return string.Empty;
		
		using (TextReader tr = new StreamReader(Application.persistentDataPath + "/tegsavegame.teg")) 
		{
			var strReaded = tr.ReadToEnd(); 
			tr.Close();
			
			return strReaded;
		}
	}
	
	/// <summary>
	/// userWantsToPlayOnline is set before the connectivity check, so it stays set even when the
	/// error panel is shown. With a stored PlayerID the player goes straight to the balancer behind
	/// a spinner; otherwise the login method panel opens.
	/// </summary>
	public void PlayOnline()
	{
		if(goingToOfflineGame) return;
		
		popUp.SetActive(false);
		
		userWantsToPlayOnline = true;
		
		if(!ConnectedToInternet())
		{
			darkBG.SetActive(true);
			loginMethodViewController.errorPanel.SetActive(true);
			loginMethodViewController.errorText.text = Localization.Instance.Localize("NoInternet");
			return;
		}
		else
		{

			if(PlayerPrefs.HasKey("PlayerID"))
			{
				darkBG.SetActive(false);
				spinner.SetActive(true);
				loginMethodViewController.ConnectToBalancer();
			}
			else
			{
				loginMethodViewController.Open();
			}
		}
		
		
	}
	
	/// <summary>
	/// The profile intent is flagged only after connectivity passes. Players without a login get
	/// the login panel, and the spinner is hidden one second later by deactiveSpinner through
	/// Invoke.
	/// </summary>
	public void Profile()
	{
		if(!ConnectedToInternet())
		{
			darkBG.SetActive(true);
			loginMethodViewController.errorPanel.SetActive(true);
			loginMethodViewController.errorText.text = Localization.Instance.Localize("NoInternetProfile");
			return;
		}
		
		userWantsToSeeProfile = true;
		if(PlayerPrefs.HasKey("PlayerID"))
		{
			Application.LoadLevel("Profile");
			
			darkBG.SetActive(false);
			spinner.SetActive(true);
			Application.LoadLevel ("Profile");
		}
		else
		{
			spinner.SetActive(true);
			darkBG.SetActive(true);
			loginMethodViewController.Open();
			Invoke ("deactiveSpinner", 1f);
		}
		
	}


	

	
	/// <summary>
	/// Called by name through Invoke in Profile, so renaming it stops the spinner from being
	/// hidden.
	/// </summary>
	public void deactiveSpinner() 
	{
		spinner.SetActive(false);	
	}
	
	/// <summary>
	/// Only the first 80 characters of the probe page are read, so the marker must appear within
	/// them. An empty result and the "timeout" string both count as offline.
	/// </summary>
	public bool ConnectedToInternet()
	{
		string HtmlText = GetHtmlFromUri("http://google.com");
		if(HtmlText == string.Empty)
		{
			return false;
		}
		else if(!HtmlText.Contains("schema.org/WebPage"))
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Makes a synchronous GET with a 7000 ms timeout. For a 2xx reply it returns exactly 80
	/// characters: a shorter body is padded with the array's default '\0' characters. A
	/// WebException returns "timeout"; any other exception, or a non-2xx reply that does not throw,
	/// returns an empty string.
	/// </summary>
	public string GetHtmlFromUri(string resource)
	{
		string html = string.Empty;
		
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create (resource);
		req.Timeout = 7000;
		try
		{
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
			{
				bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
				if (isSuccess)
				{
					using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
					{ 
						char[] cs = new char[80];
						reader.ReadBlock(cs, 0, cs.Length);
						foreach(char ch in cs)
						{
							html +=ch;
						}
					}
				}
			}
		}catch(System.Net.WebException)
		{
			return "timeout";
		}catch
		{
			return string.Empty;
		}
		return html;
	}

	/// <summary>
	/// Removes every premium and purchase key and saves at once, then redraws; PlayerID and
	/// PlayerName are kept.
	/// </summary>
	public void DeletePremiumLocal()
	{
		Debug.Log("Deleting premium locally");
		PlayerPrefs.DeleteKey(Premium.PREMIUM_FLAG);
		PlayerPrefs.DeleteKey(Premium.EXPIRATION_DATE);
		PlayerPrefs.DeleteKey("PurchaseDate");
		PlayerPrefs.DeleteKey("SubscriptionId");
		PlayerPrefs.DeleteKey("Token");
		PlayerPrefs.Save();

		RefreshPremiumUI();
	}

	/// <summary>
	/// Only asks the server to remove premium; local flags and the UI are left as they are.
	/// </summary>
	public void DeletePremiumServer()
	{
		if(PlayerPrefs.HasKey("PlayerID"))
		{
			Debug.Log("Deleting premium for user " + PlayerPrefs.GetString("PlayerID"));
			JDSManager gm = new JDSManager();
			gm.DeletePremium(PlayerPrefs.GetString("PlayerID"), new System.Action<string>(DeletePremiumCallback));
		}
		else
		{
			Debug.Log("User not logged in");
		}
	}

	private void DeletePremiumCallback(string message)
	{
		Debug.Log("DeletePremiumCallback message=" + message);
	}

	public void RestorePurchases()
	{
		Unibiller.restoreTransactions();
	}

	/// <summary>
	/// Wipes every stored preference, login data included, then shows the logged-out, non-premium
	/// menu.
	/// </summary>
	public void DeleteAllPrefs()
	{
		Debug.Log("Deleting all prefs");
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		RefreshPremiumUI();
		
		logged.SetActive(false);
	}

	public void OpenLink(string url)
	{
		Application.OpenURL(url);
	}
	
	public void OnTutorialButtonClick()
	{
		tutorial.SetActive(true);
	}

	
}
