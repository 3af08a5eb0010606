using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// GameOptions: OfflineGameOptionsViewController with six OptionsPlayerCell (positions 0-5; seat 0
	/// human and seat 1 computer, the rest closed), its start button (wired to StartGame) and restriction
	/// buttons, the upselling and store controllers and the help stand-in.
	/// </summary>
	public static class GameOptionsScene
	{
		public static void Build()
		{
			Managers.IfAbsent();
			GameObject canvas = Kit.Obj("Canvas");
			OfflineGameOptionsViewController options = Kit.New<OfflineGameOptionsViewController>("OfflineGameOptionsViewController", canvas);
			GameObject o = options.gameObject;
			options.StartButton = Kit.New<Button>("StartButton", o);
			Kit.OnClick(options.StartButton, options, "StartGame");

			GameObject seats = Kit.Obj("Players", o);
			options.players = new OptionsPlayerCell[6];
			for (int i = 0; i < 6; i++)
			{
				OptionsPlayerCell cell = Kit.New<OptionsPlayerCell>("Player" + i, seats);
				cell.position = i;
				cell.human = i == 0;
				cell.cpu = i == 1;
				cell.playerName = Kit.New<InputField>("PlayerName", cell.gameObject);
				options.players[i] = cell;
			}

			// A free player may not open seats 3 and 5 (as the online lobby closes them for one): a restriction
			// button lies over each (shown by SetUpRestricted).
			int[] restricted = { 3, 5 };
			options.restrictionButtons = new Button[restricted.Length];
			for (int i = 0; i < restricted.Length; i++)
			{
				options.restrictionButtons[i] = Kit.New<Button>("Restriction" + restricted[i], seats);
				options.restrictionButtons[i].gameObject.SetActive(false);
				Kit.Cover(options.players[restricted[i]].gameObject, options.restrictionButtons[i].gameObject);
			}

			Upselling.Build<UpsellingController>(canvas);
			Kit.New<StoreController>("StoreController", canvas);
			Kit.New<HelpShiftController>("HelpShiftController", canvas);
		}
	}

	/// <summary>An upselling controller with its panels inactive and the alert texts inside its popup.</summary>
	public static class Upselling
	{
		public static T Build<T>(GameObject canvas) where T : Component
		{
			T upselling = Kit.New<T>(typeof(T).Name, canvas);
			GameObject alert = Kit.Obj("AlertPopup", upselling.gameObject, false);
			System.Type t = typeof(T);
			t.GetField("alertPopup").SetValue(upselling, alert);
			t.GetField("alertTitle").SetValue(upselling, Kit.New<Text>("AlertTitle", alert));
			t.GetField("alertContent").SetValue(upselling, Kit.New<Text>("AlertContent", alert));
			return upselling;
		}
	}
}
