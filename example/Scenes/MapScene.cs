/*
 * Builds the map scene in code after the managers step. A "Game" object carries Game and Map, and
 * a canvas holds the game view, its overlays, the players banner, the card, dice, game-over and
 * turn views, and the in-game menu with rules and options. Each view's fields are filled with
 * objects made for it, and a few buttons get a handler through Kit.OnClick naming a method on
 * their view. Objects that several components need, such as the exit panel, are created once and
 * assigned to each.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Map: the object named "Game" (Game and Map; Map builds the nations on Awake),
	/// GameViewController with GameInputViewController beside it, the seven tools disabled, the players
	/// banner, cards, single card, dice, game-over, turn-change and alert views, the in-game menu (rules,
	/// options with the sound sliders and the dice and new-GUI toggles, exit panels) and GUIController.
	/// </summary>
	public static class MapScene
	{
		public static readonly string[] RuleTopics = { "Intro", "Instructions", "Begin", "Continuation", "Considerations", "ObjectivesList" };

		public static void Build()
		{
			Managers.IfAbsent();

			GameObject gameObject = Kit.Obj("Game");
			Game game = Kit.Add<Game>(gameObject);
			// Map shares the "Game" object with Game and is handed to Game here.
			game.map = Kit.Add<Map>(gameObject);

			GameObject canvas = Kit.Obj("Canvas");
			GameViewController view = Kit.New<GameViewController>("GameViewController", canvas);
			// GameInputViewController is added to the view's own GameObject rather than getting
			// one of its own.
			Kit.Add<GameInputViewController>(view.gameObject);
			GameObject v = view.gameObject;
			view.troopsAddedPerSecond = 5;
			view.troopsSubtractedPerSecond = 5;
			view.SlideBannerContainer = Kit.Obj("SlideBannerContainer", v);
			view.countryNames = Kit.Obj("CountryNames", v, false);
			Kit.Add<CountryNameLayerTouch>(view.countryNames);
			view.imageConquistedCountryBanner = Kit.New<Image>("ImageConquistedCountryBanner", v).gameObject;
			// The banner image is created, then deactivated; the field keeps its GameObject.
			view.imageConquistedCountryBanner.SetActive(false);
			view.conquistedCountryBanner = Kit.Obj("ConquistedCountryBanner", v, false);
			view.textConquistedCountryBanner = Kit.New<Text>("Text", view.conquistedCountryBanner);
			view.colorCircleConquistedBanner = Kit.New<Image>("ColorCircle", view.conquistedCountryBanner);
			view.StatusButton = Kit.New<Button>("StatusButton", v);
			view.StatusLabel = Kit.New<Text>("StatusLabel", view.StatusButton.gameObject);
			view.cardsButton = Kit.New<Button>("CardsButton", v);
			// The cards and objective buttons run ShowCards and ShowObjective on the view itself;
			// StatusButton gets no handler.
			Kit.OnClick(view.cardsButton, view, "ShowCards");
			view.secretObjectiveButton = Kit.New<Button>("SecretObjectiveButton", v);
			Kit.OnClick(view.secretObjectiveButton, view, "ShowObjective");

			// Made through Kit.Prefab rather than under the canvas; the view keeps it as a field,
			// like the explosion below.
			GameObject banner = Kit.Prefab("SlideBannerPlayerChange");
			Kit.Add<SlideBannerPlayerChange>(banner);
			view.SlideBannerPlayerChangeObj = banner;
			GameObject explosion = Kit.Prefab("Explosion");
			Kit.Add<Explosion>(explosion);
			view.explosion = explosion;

			GameObject tools = Kit.Obj("Tools");
			// All seven tools go under "Tools" and start disabled through Tool<T>.
			Tool<PlaceTroopTool>(tools);
			Tool<ContinentReinforcementTool>(tools);
			Tool<AttackNationTool>(tools);
			Tool<MoveTroopTool>(tools);
			Tool<FortifyTroopTool>(tools);
			Tool<CardsTool>(tools);
			Tool<MessageTool>(tools);

			PlayersBanner players = Kit.New<PlayersBanner>("PlayersBanner", canvas);
			players.PlayersContainer = Kit.Obj("PlayersContainer", players.gameObject);
			players.displayButton = Kit.Obj("DisplayButton", players.gameObject);
			GameObject row = Kit.Prefab("PlayerInBanner");
			Kit.Add<PlayerInBanner>(row);
			players.playerInBannerPrefab = row;

			CardsViewController cards = Kit.New<CardsViewController>("CardsViewController", canvas);
			cards.cardsPanel = Kit.Obj("CardsPanel", cards.gameObject, false);
			cards.cardsContainer = Kit.Obj("CardsContainer", cards.cardsPanel).transform;
			cards.exchangeButton = Kit.New<Button>("ExchangeButton", cards.cardsPanel);
			Kit.OnClick(cards.exchangeButton, cards, "Exchange");
			GameObject card = Kit.Prefab("UI_Card");
			UI_Card uiCard = Kit.Add<UI_Card>(card);
			uiCard.upperFill = Kit.New<LayoutElement>("UpperFill", card);
			uiCard.icon = Kit.New<Image>("Icon", card);
			uiCard.countryName = Kit.New<Text>("CountryName", card);
			cards.UICardPrefab = card;

			SingleCardViewController single = Kit.New<SingleCardViewController>("SingleCardViewController", canvas);
			single.singleCardPanel = Kit.Obj("SingleCardPanel", single.gameObject, false);
			single.icon = Kit.New<Image>("Icon", single.singleCardPanel);
			single.NationName = Kit.New<Text>("NationName", single.singleCardPanel);
			single.info = Kit.New<Text>("Info", single.singleCardPanel);

			DiceDeckViewController dice = Kit.New<DiceDeckViewController>("DiceDeckViewController", canvas);
			dice.deck = Kit.Obj("Deck", dice.gameObject, false);
			dice.attackingDice = Kit.Many<Image>(dice.deck, "AttackingDie", 3);
			dice.defendingDice = Kit.Many<Image>(dice.deck, "DefendingDie", 3);
			// Faces 1 to 6 load from "Dice/1" to "Dice/6" into indexes 0 to 5, so face n sits at n
			// - 1. A sprite that is not found leaves its slot null.
			dice.diceFaces = new Sprite[6];
			for (int i = 0; i < 6; i++)
				dice.diceFaces[i] = Resources.Load<Sprite>("Dice/" + (i + 1));

			GameOverViewController over = Kit.New<GameOverViewController>("GameOverViewController", canvas, false);
			over.mainPanel = Kit.Obj("MainPanel", over.gameObject);
			over.Content = Kit.Obj("Content", over.mainPanel);
			over.AchievementContainer = Kit.Obj("AchievementContainer", over.mainPanel);
			over.Plus = Kit.Obj("Plus", over.mainPanel, false);
			over.lobbyButton = Kit.Obj("LobbyButton", over.mainPanel);
			// Lists the achievements title and the achievement container as the objects in
			// disableIfNoAchievements.
			over.disableIfNoAchievements = new GameObject[] { Kit.Obj("AchievementsTitle", over.mainPanel), over.AchievementContainer };
			over.oas = Kit.New<ObjectiveAndStats>("ObjectiveAndStats", over.gameObject, false);
			GameObject cell = Kit.Prefab("GameOverCell");
			Kit.Add<GameOverCell>(cell);
			over.PlayerCellPrefab = cell;
			GameObject achievement = Kit.Prefab("AchievementImage");
			Kit.Add<Image>(achievement);
			over.AchievementImagePrefab = achievement;

			TurnChange turn = Kit.New<TurnChange>("TurnChange", canvas);
			turn.panel = Kit.Obj("Panel", turn.gameObject, false);
			turn.playerName = Kit.New<Text>("PlayerName", turn.panel);
			turn.InnerCircle = Kit.New<Image>("InnerCircle", turn.panel);

			InGameMenuViewController menu = Kit.New<InGameMenuViewController>("InGameMenu", canvas, false);
			GameObject m = menu.gameObject;
			menu.menuPanel = Kit.Obj("MenuPanel", m);
			// The menu and the game view hold the same exit panel, and the view also gets the
			// exit-and-save panel that sits under the menu.
			menu.ExitPanel = view.ExitPanel = Kit.Obj("ExitPanel", m, false);
			view.ExitSavePanel = Kit.Obj("ExitSavePanel", m, false);

			Rules rules = Kit.New<Rules>("Rules", m, false);
			rules.main = Kit.Obj("Main", rules.gameObject);
			rules.scroll = Kit.New<ScrollRect>("Scroll", rules.gameObject);
			rules.Scrollbar = Kit.Obj("Scrollbar", rules.gameObject, false);
			rules.acceptButton = Kit.Obj("AcceptButton", rules.gameObject);
			rules.backButton = Kit.Obj("BackButton", rules.gameObject, false);
			rules.acceptScrollButton = Kit.Obj("AcceptScrollButton", rules.gameObject, false);
			// Each rule topic becomes a child of the scroll named after its RuleTopics entry, in
			// that order.
			foreach (string topic in RuleTopics)
				Kit.Obj(topic, rules.scroll.gameObject, false);

			GameObject options = Kit.Obj("Options", m, false);
			// The option toggles sit under the Options panel but are referenced from the game
			// view; Toggle() creates each one checked.
			view.showDiceToggle = Toggle("ShowDiceToggle", options);
			view.showNewGUIToggle = Toggle("ShowNewGUIToggle", options);
			// The VolumeManager hangs on the canvas, while its two sliders sit under Options.
			VolumeManager volume = Kit.New<VolumeManager>("VolumeManager", canvas);
			volume.BgSlider = Kit.New<Slider>("BGSlider", options);
			volume.EffectsSlider = Kit.New<Slider>("EffectsSlider", options);
			Kit.Obj("Credits", m, false);
			Kit.Obj("ContinentBonus", m, false);
			Kit.Obj("ExchangeTable", m, false);

			view.NewGUIPopUp = Kit.Obj("NewGUIPopUp", v, false);
			view.dontShowNewGUIPopUpToggle = Toggle("DontShowAgainToggle", view.NewGUIPopUp);
			// Unlike the other toggles, the don't-show-again toggle is unchecked after creation.
			view.dontShowNewGUIPopUpToggle.isOn = false;

			GUIController gui = Kit.New<GUIController>("GUIController", canvas);
			gui.oldGUI = Kit.Obj("OldGUI", gui.gameObject);
			gui.newGUI = Kit.Obj("NewGUI", gui.gameObject);

			// The shared alert panel is added to this canvas last.
			Alerts.Build(canvas);
		}

		static T Tool<T>(GameObject tools) where T : LocalPlayerTool
		{
			// The object is named after the tool class, for example "MoveTroopTool".
			T tool = Kit.New<T>(typeof(T).Name, tools);
			tool.enabled = false;
			return tool;
		}

		static Toggle Toggle(string name, GameObject parent)
		{
			Toggle toggle = Kit.New<Toggle>(name, parent);
			// Every toggle made here starts checked; callers uncheck one where needed.
			toggle.isOn = true;
			return toggle;
		}
	}
}
