/*
 * Builds the main-menu scene in code. After the managers step, a canvas gets the main menu with
 * its popup, sound, logged-in, tutorial and ad children. It also gets a login controller with
 * login, register, reset-password and error panels, a volume manager whose sliders sit in the
 * sound panel, and the upselling, store, alert and version objects. The subscription panel is one
 * object shared by the menu and the upselling controller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Menu: MainMenuViewController with its panels (mode popup, sound panel, tutorial, more-games ad),
	/// LoginMethodViewController, VolumeManager, the upselling, store and alert controllers, and the
	/// scene's own copies of the tagged managers.
	/// </summary>
	public static class MenuScene
	{
		public static void Build()
		{
			// Tagged always runs, while Others runs only when Present returns false afterwards.
			Managers.Tagged();
			if (!Managers.Present())
				Managers.Others();

			GameObject canvas = Kit.Obj("Canvas");
			MainMenuViewController menu = Kit.New<MainMenuViewController>("MainMenuViewController", canvas);
			GameObject m = menu.gameObject;
			menu.darkBG = Kit.Obj("DarkBG", m, false);
			menu.popUp = Kit.Obj("ModePopUp", m, false);
			menu.soundPanel = Kit.Obj("SoundPanel", m, false);
			menu.logged = Kit.Obj("Logged", m, false);
			menu.userName = Kit.New<Text>("UserName", menu.logged);
			menu.normalLogo = Kit.Obj("NormalLogo", m);

			VolumeManager volume = Kit.New<VolumeManager>("VolumeManager", canvas);
			// The sliders are children of the menu's sound panel, not of the VolumeManager.
			volume.BgSlider = Kit.New<Slider>("BGSlider", menu.soundPanel);
			volume.EffectsSlider = Kit.New<Slider>("EffectsSlider", menu.soundPanel);

			Tutorial tutorial = Kit.New<Tutorial>("Tutorial", m, false);
			// Creates Page1 to Page11 under the tutorial; the third argument is true only for
			// pages 1 to 3.
			for (int i = 1; i <= 11; i++)
				Kit.Obj("Page" + i, tutorial.gameObject, i <= 3);
			menu.tutorial = tutorial.gameObject;

			AdServices ad = Kit.New<AdServices>("Ad", m, false);
			Image adImage = Kit.New<Image>("AdDeployer", ad.gameObject);
			// The ad image is disabled and carries MoreGames on the same object, which the ad
			// keeps as its deployer.
			adImage.enabled = false;
			Kit.Add<MoreGames>(adImage.gameObject);
			ad.adDeployer = adImage.gameObject;
			ad.loading = Kit.Obj("Loading", ad.gameObject);
			menu.Ad = ad.gameObject;

			LoginMethodViewController login = Kit.New<LoginMethodViewController>("LoginMethodViewController", canvas);
			GameObject l = login.gameObject;
			login.loginMethodPanel = Kit.Obj("LoginMethodPanel", l, false);
			login.mailInput = Kit.New<InputField>("MailInput", login.loginMethodPanel);
			login.passInput = Kit.New<InputField>("PassInput", login.loginMethodPanel);
			login.registerPanel = Kit.Obj("RegisterPanel", l, false);
			login.RegMailInput = Kit.New<InputField>("RegMailInput", login.registerPanel);
			login.RegPassInput = Kit.New<InputField>("RegPassInput", login.registerPanel);
			login.RegRePassinput = Kit.New<InputField>("RegRePassInput", login.registerPanel);
			login.registerButton = Kit.New<Button>("RegisterButton", login.registerPanel);
			// RegisterButton is the only button in this scene given a handler; it runs
			// RegisterWithEmail on the login controller.
			Kit.OnClick(login.registerButton, login, "RegisterWithEmail");
			login.resetPasswordPanel = Kit.Obj("ResetPasswordPanel", l, false);
			login.resetPasswordInput = Kit.New<InputField>("ResetPasswordInput", login.resetPasswordPanel);
			login.errorPanel = Kit.Obj("ErrorPanel", l, false);
			login.errorPanelTitle = Kit.New<Text>("ErrorTitle", login.errorPanel);
			login.errorText = Kit.New<Text>("ErrorText", login.errorPanel);

			MainMenuUpsellingController upselling = Kit.New<MainMenuUpsellingController>("MainMenuUpsellingController", canvas);
			// A single object is assigned to both the menu's and the upselling controller's
			// subscriptionPanel.
			menu.subscriptionPanel = upselling.subscriptionPanel = Kit.Obj("SubscriptionPanel", upselling.gameObject, false);

			Kit.New<StoreController>("StoreController", canvas);
			Alerts.Build(canvas);

			Text version = Kit.New<Text>("Version", canvas);
			Kit.Add<VersionDisplay>(version.gameObject);
		}
	}

	/// <summary>The shared alert panel, inactive until Show.</summary>
	public static class Alerts
	{
		/// <summary>
		/// The alert object holds a label, an icon, a hidden victory image and an optional button,
		/// beside a dark background. The Map, Menu, OnlineOptions and Profile builds each call this
		/// once on their own canvas.
		/// </summary>
		public static AlertViewController Build(GameObject canvas)
		{
			AlertViewController alert = Kit.New<AlertViewController>("AlertViewController", canvas);
			alert.darkBG = Kit.Obj("DarkBG", alert.gameObject, false);
			alert.alertObject = Kit.Obj("Alert", alert.gameObject, false);
			alert.label = Kit.New<Text>("Label", alert.alertObject);
			alert.icon = Kit.New<Image>("Icon", alert.alertObject);
			alert.victory = Kit.New<Image>("Victory", alert.alertObject);
			alert.victory.gameObject.SetActive(false);
			alert.optionalButton = Kit.New<Button>("OptionalButton", alert.alertObject);
			return alert;
		}
	}
}
