/*
 * Drives the login, registration and password reset screens and the steps that lead from a login
 * to an online session. Email and Facebook logins both end in checkLocked, which fetches roles and
 * expiry, stores the player in PlayerPrefs and routes by the intent flags on the main menu
 * controller. Going online or registering first asks the balancer for a server address and checks
 * the client version against that server; only then does it register or open the realtime
 * connection, whose messages Update passes to a handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine.UI;
using System;

public class LoginMethodViewController : MonoBehaviour {


	/// <summary>
	/// The balancer is asked for the game server address at this base plus /serverIP; PLATFORM and
	/// VERSION are sent in the version check query.
	/// </summary>
	public const string BALANCER_URL = "http://balancer.example:9100";
	public const string PLATFORM = "android";
	public const string VERSION = "1.4";

	public InputField mailInput;
	public InputField passInput;
	public InputField RegMailInput;
	public InputField RegPassInput;
	public InputField RegRePassinput;

	public GameObject loginMethodPanel;
	public GameObject registerPanel;
	public GameObject successfullRegisterPanel;
	public GameObject resetPasswordPanel;
	public InputField resetPasswordInput;
	public MainMenuViewController mmvc;
	public GameObject errorPanel;
	public Text errorPanelTitle;
	public Text errorText;	
	
	public Button registerButton;

	public GameObject rejoinMatchPanel;
	/// <summary>
	/// Holds the id of the room that a Connected message reports as a match_ room, so that
	/// RejoinMatch can ask for a resynch of it.
	/// </summary>
	private string rejoinMatchId;

	public static LoginMethodViewController Instance
	{
		get
		{
			return FindObjectOfType(typeof(LoginMethodViewController)) as LoginMethodViewController;
		}
	}


	/// <summary>
	/// Created lazily on first use by the methods that check it for null.
	/// </summary>
	private JDSManager mg;

	public void Open()
	{
		if (mg == null)
			mg = new JDSManager ();
		loginMethodPanel.SetActive (true);
	}
	public void Close()
	{
		loginMethodPanel.SetActive (false);
	}



	public void OpenRegisterPanel()
	{
		loginMethodPanel.SetActive (false);
		registerPanel.SetActive (true);
	}
	
	public void CloseRegisterPanel()
	{
		registerPanel.SetActive (false);
	}

	public void OpenResetPasswordPanel()
	{
		loginMethodPanel.SetActive (false);
		resetPasswordPanel.SetActive (true);

	}
	
	public void CloseResetPasswordPanel()
	{
		resetPasswordPanel.SetActive (false);
	}


	public void SendResetPassEmail()
	{
		if (mg == null)
			mg = new JDSManager ();
		mg.resetPassword (resetPasswordInput.text);
	}


	public void LoginWithEmail()
	{
		if (mg == null)
			mg = new JDSManager ();
		mg.Login (mailInput.text, passInput.text);
		mmvc.spinner.SetActive (true);
	}

	/// <summary>
	/// Logs an email login event and then continues through checkLocked, like every other
	/// successful login.
	/// </summary>
	public void LoginCallback(com.shephertz.app42.paas.sdk.csharp.user.User user)
	{
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory("Identificacion");
		GoogleAnalytics.Client.SetEventAction("Ingreso");
		GoogleAnalytics.Client.SetEventLabel("Mail");
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();

		checkLocked (user);	
	}

	/// <summary>
	/// Registration does not call the account manager directly. It sets the register intent and
	/// goes through the balancer and the version check, and VersionCallback then calls RegisterMail
	/// with the register fields.
	/// </summary>
	public void RegisterWithEmail()
	{
		mmvc.spinner.SetActive (true);
		mmvc.userWantsToRegister = true;

		ConnectToBalancer ();

	}

	/// <summary>
	/// Clears the register intent so that a later version check does not register a second time.
	/// </summary>
	public void RegisterEmailCallback(com.shephertz.app42.paas.sdk.csharp.user.User user)
	{
		mmvc.spinner.SetActive (false);
		registerPanel.SetActive (false);
		successfullRegisterPanel.SetActive (true);
		mmvc.userWantsToRegister = false;
	
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory("Identificacion");
		GoogleAnalytics.Client.SetEventAction("Registro");
		GoogleAnalytics.Client.SetEventLabel("Mail");
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();
	}

	/// <summary>
	/// Initialises the Facebook SDK only once; in both cases OnInitComplete runs next, either after
	/// initialisation or straight away.
	/// </summary>
	public void LoginWithFB()
	{
		if (!FB.IsInitialized)
		{
			FB.Init (this.OnInitComplete, this.OnHideUnity, null);

		}
		else
		{
			OnInitComplete();
		}
	}
	/// <summary>
	/// An existing Facebook session skips the login dialog and fetches id, name and email at once;
	/// otherwise the login dialog asks for the email permission first.
	/// </summary>
	private void OnInitComplete()
	{
		if (FB.IsLoggedIn) {	
			mmvc.spinner.SetActive (true);
			FB.API ("me?fields=id,name,email", HttpMethod.GET,this.DataLoginCallBack);
		}
		else
		{
			
			FB.Login("email",LoginCallback);
		}

	}
	private void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}
	/// <summary>
	/// Errors and cancellations are only logged; a successful login fetches the same profile fields
	/// as OnInitComplete.
	/// </summary>
	private void LoginCallback(FBResult result)
	{
		if (result.Error != null)
		    Debug.Log("Error Response:\n" + result.Error);
		else if (!FB.IsLoggedIn)
		{
		    Debug.Log("Login cancelled by Player");
		}
		else
		{
		    Debug.Log("Login was successful!");
			mmvc.spinner.SetActive (true);
			FB.API ("me?fields=id,name,email", HttpMethod.GET,this.DataLoginCallBack);
		}
	}

	private void DataLoginCallBack(FBResult result)
	{
		Debug.Log ("RESULT=" + result.Text);
		
		IDictionary fbData = Facebook.MiniJSON.Json.Deserialize (result.Text) as IDictionary;		
		string facebookID = fbData ["id"].ToString ();
		string fbName = fbData ["name"].ToString ();
		string fbEmail = fbData ["email"].ToString ();		
		
		Debug.Log ("DATA LOGIN CALLBACK ID " + facebookID + " NAME " + fbName + " EMAIL " + fbEmail);
		mg.LoginFacebook(fbName, fbEmail,facebookID);
	}

	/// <summary>
	/// A null user leads to registering an account with the same id, name and email; a non-null
	/// user continues through checkLocked.
	/// </summary>
	public void LoginFBCallback(com.shephertz.app42.paas.sdk.csharp.user.User user, string fbId, string fbName, string fbEmail){
		if (user != null) {
			GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
			GoogleAnalytics.Client.SetEventCategory("Identificacion");
			GoogleAnalytics.Client.SetEventAction("Ingreso");
			GoogleAnalytics.Client.SetEventLabel("Facebook");
			GoogleAnalytics.Client.SetUserId();
			GoogleAnalytics.Client.Send();
			checkLocked (user);
		}
		else{
			Debug.Log ("REGISTER FACEBOOK \tmg.RegisterFacebook("+fbId+","+fbName+","+fbEmail+"); ");
			mg.RegisterFacebook (fbId, fbName, fbEmail);
		}
	}

	public void RegisterFBCallback (com.shephertz.app42.paas.sdk.csharp.user.User user)
	{
		if (user != null) {
			
			GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
			GoogleAnalytics.Client.SetEventCategory("Identificacion");
			GoogleAnalytics.Client.SetEventAction("Registro");
			GoogleAnalytics.Client.SetEventLabel("Facebook");
			GoogleAnalytics.Client.SetUserId();
			GoogleAnalytics.Client.Send();

			checkLocked (user);
		}
	}

	/// <summary>
	/// Asks for the user's roles and expiry date by user name; SetUserPrefsAndContinue receives the
	/// answer.
	/// </summary>
	public void checkLocked (com.shephertz.app42.paas.sdk.csharp.user.User user)
	{
		if (mg == null)
			mg = new JDSManager ();
		mg.GetRolesAndExpirationDate (user.GetUserName (), SetUserPrefsAndContinue);
		
	}

	public void IsSubscribedCallback(com.shephertz.app42.paas.sdk.csharp.user.User user, bool suscribed){
	}
	
	/// <summary>
	/// Called before a new login is stored, so values from a previous account do not remain in
	/// PlayerPrefs or analytics.
	/// </summary>
	public static void CleanUserDataFromPlayerPrefs(){
		PlayerPrefs.DeleteKey ("PlayerID");
		PlayerPrefs.DeleteKey ("PlayerName");
		PlayerPrefs.DeleteKey ("PlayerEmail");
		
		AnalyticsManager.instance.SetUserId("");
	}
	/// <summary>
	/// On a null user it shows the message and returns before PlayerPrefs are touched. Otherwise it
	/// replaces the stored identity, updates premium state and saves. It then routes by intent:
	/// online play goes to the balancer, a profile request loads Profile, and anything else hides
	/// the spinner.
	/// </summary>
	private void SetUserPrefsAndContinue (com.shephertz.app42.paas.sdk.csharp.user.User user, DateTime serverExpirationDate, string message)
	{
		if (mg == null)
			mg = new JDSManager ();
		
		if (user == null) { 
			
			Debug.Log ("Error while fetching roles and expiration date: "+message);
			mg.ShowMessage ("Error", message);
			return;
		}  		
		
		CleanUserDataFromPlayerPrefs ();
		
		PlayerPrefs.SetString ("PlayerID", user.userName);
		AnalyticsManager.instance.SetUserId(PlayerPrefs.GetString ("PlayerID"));
		string playerName = user.GetProfile ().firstName;
		// Names longer than 15 characters are cut to their first 15 plus an ellipsis, so a
		// 20-character name becomes 18 characters.
		if (playerName.Length > 15)
			playerName = playerName.Substring (0, 15) + "...";
		PlayerPrefs.SetString ("PlayerName", playerName);

		PlayerPrefs.SetString ("PlayerEmail", user.email);
		Online.userId = user.userName;
		mmvc.logged.SetActive (true);		
		mmvc.userName.text = playerName;
		
		Premium.UpdatePremium (user, serverExpirationDate, message, mg);
		
		PlayerPrefs.Save ();
		mmvc.RefreshPremiumUI ();		
		if (mmvc.userWantsToPlayOnline)
			ConnectToBalancer ();
		else if (mmvc.userWantsToSeeProfile)
			Application.LoadLevel ("Profile");
		else {
			mmvc.spinner.SetActive (false);
		}	
		
	}

	/// <summary>
	/// Set once VersionCallback opens the realtime connection; until then Update ignores incoming
	/// messages.
	/// </summary>
	private bool joiningOnline = false;
	// Update is called once per frame
	void Update () {

		string message = Online.GetMessage();
		if(message != null && joiningOnline){
			OnWebsocketMessageReceived(message);
		}

		if (registerPanel.activeSelf) {
			// The register button is enabled only when the password is not empty, the confirmation
			// matches it and the address passes IsValidEmail.
			if(RegPassInput.text.Length == 0 || RegPassInput.text != RegRePassinput.text || !IsValidEmail(RegMailInput.text)){
				registerButton.interactable = false;
			}else{
				registerButton.interactable = true;
			}

		}

		// Tab moves focus forward through the login and register fields; the other fields have no
		// Tab handling.
		if (Input.GetKeyDown (KeyCode.Tab)) {
			if(mailInput.isFocused){
				FocusInputfield(passInput);
			}
			if(RegMailInput.isFocused){
				FocusInputfield(RegPassInput);
			}
			if(RegPassInput.isFocused){
				FocusInputfield(RegRePassinput);
			}
		}

	}

	/// <summary>
	/// Activates the field, selects it and simulates a click on it so that it takes keyboard input.
	/// </summary>
	private void FocusInputfield(InputField imp){
		imp.ActivateInputField ();
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(imp.gameObject, null);
		imp.OnPointerClick( new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) );		
	}

	private bool IsValidEmail(string strIn)
	{
		// Return true if strIn is in valid e-mail format.
		return System.Text.RegularExpressions.Regex.IsMatch(strIn, @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*" + "@" + @"((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))\z");
	}

	/// <summary>
	/// Every message is JSON with a Command field. A Connected message whose room starts with
	/// match_ shows the rejoin panel; any other room joins nomansland. Both failure commands show
	/// the connection alert. A successful join loads OnlineOptions, and Resynch fills Data with the
	/// match id and game state and loads Map in rejoin mode.
	/// </summary>
	private void OnWebsocketMessageReceived(string message){
		Debug.Log(">>>>>> " + message);
		Hashtable data = MiniJsonExtensions.hashtableFromJson(message);

		string command = data["Command"].ToString();


		if(command.Equals("Connected")){

			string roomId = data["RoomId"].ToString();
			if(roomId.StartsWith("match_")){
				rejoinMatchId = roomId;
				rejoinMatchPanel.SetActive(true);
				mmvc.spinner.SetActive (false);
			}else{
				Online.Send(new Hashtable{ {"Command", "JoinRoom"},{"RoomId", "nomansland"}});
			}
			
		}
		else if(command.Equals("ConnectFailed")){
			mmvc.spinner.SetActive (false);
			AlertViewController.Instance.Show (Localization.Instance.Localize("ConnectionFailed"), null, 0); 
		}
		else if(command.Equals("JoinRoomFailed")){
			mmvc.spinner.SetActive (false);
			AlertViewController.Instance.Show (Localization.Instance.Localize("ConnectionFailed"), null, 0);
		}
		else if(command.Equals("JoinRoomSuccess")){
			Application.LoadLevel("OnlineOptions");
		}
		else if(command.Equals("Resynch")){
			Data.Instance.online = true;
			Data.Instance.matchId = rejoinMatchId;
			Data.Instance.ht = (Hashtable) data["Game"];
			Data.Instance.rejoining = true;
			Application.LoadLevel("Map");
		}
	}

	public void RejoinMatch(){
		Online.Send(new Hashtable{ {"Command", "Resynch"},{"MatchId", rejoinMatchId}});
	}

	/// <summary>
	/// Declining the rejoin sends the same nomansland join that a Connected message outside a match
	/// sends.
	/// </summary>
	public void QuitMatch(){
		Online.Send(new Hashtable{ {"Command", "JoinRoom"},{"RoomId", "nomansland"}});
	}

	public void ConnectToBalancer(){
		Debug.Log(BALANCER_URL+"/serverIP");
		HTTPRequest req = new HTTPRequest(new Uri(BALANCER_URL+"/serverIP"), BalancerCallback );
		req.Send();
	}
	
	/// <summary>
	/// A 200 body is taken as the server address and leads to the version check. Any other result,
	/// including no response, logs an analytics error, hides the spinner and shows the connection
	/// alert.
	/// </summary>
	private void BalancerCallback(HTTPRequest request, HTTPResponse response){
		if(response != null && response.StatusCode == 200){
			Online.ServerIP = response.DataAsText;
			Debug.Log("serverIP="+Online.ServerIP);
			CheckVersion();
		}else{
			GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
			GoogleAnalytics.Client.SetEventCategory("Ingreso al servidor");
			GoogleAnalytics.Client.SetEventAction("Error");
			GoogleAnalytics.Client.SetEventLabel("LoadBalancer not reached");
			GoogleAnalytics.Client.SetUserId();
			GoogleAnalytics.Client.Send();
			Debug.Log(request.Exception);
			mmvc.spinner.SetActive(false);
			AlertViewController.Instance.Show (Localization.Instance.Localize("ConnectionFailed"), null, 0);
		}
	}

	private void CheckVersion(){
		Debug.Log(Online.GetURL("realtime/verifyClientVersion?clientVersion="+VERSION+"&platform="+PLATFORM));
		HTTPRequest req = new HTTPRequest(new Uri(Online.GetURL("realtime/verifyClientVersion?clientVersion="+VERSION+"&platform="+PLATFORM)), VersionCallback );
		req.Send();
	}

	/// <summary>
	/// No response or a non-200 status ends in the connection alert, and NeedsToUpdate shows the
	/// update alert. Any other 200 body runs the pending intent: registration takes priority over
	/// online play, and with neither flag set nothing happens.
	/// </summary>
	private void VersionCallback(HTTPRequest request, HTTPResponse response){
		if(response == null)
		{
			GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
			GoogleAnalytics.Client.SetEventCategory("Ingreso al servidor");
			GoogleAnalytics.Client.SetEventAction("Error");
			GoogleAnalytics.Client.SetEventLabel("Gameserver not reached");
			GoogleAnalytics.Client.SetUserId();
			GoogleAnalytics.Client.Send();
			mmvc.spinner.SetActive(false);
			Debug.Log(request.Exception);
			AlertViewController.Instance.Show(Localization.Instance.Localize("ConnectionFailed"), null, 0);
		}
		else
		{
			Debug.Log(response);
			Debug.Log(response.StatusCode);

			if(response != null && response.StatusCode == 200){
				if(response.DataAsText.Equals ("NeedsToUpdate")){
					mmvc.spinner.SetActive (false);
					GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
					GoogleAnalytics.Client.SetEventCategory("Ingreso al servidor");
					GoogleAnalytics.Client.SetEventAction("Error");
					GoogleAnalytics.Client.SetEventLabel("Version mismatch");
					GoogleAnalytics.Client.SetUserId();
					GoogleAnalytics.Client.Send();
					AlertViewController.Instance.ShowUpdateAlert (Localization.Instance.Localize("NeedToUpdate"), null, 0);
					
				}else{
					if(mmvc.userWantsToRegister){
						mg.RegisterMail (RegMailInput.text, RegPassInput.text);
					}
					else if( mmvc.userWantsToPlayOnline ){
						Online.Connect();				
						joiningOnline = true;
					}
				}
			}else{
				mmvc.spinner.SetActive(false);
				AlertViewController.Instance.Show (Localization.Instance.Localize("ConnectionFailed"), null, 0);
			}
		}
	}
}
