/*
 * Forwards UI interaction events to AnalyticsManager.instance.SendDesignEvents as a screen name, a
 * pop-up name, a button name and a value. Start copies the serialized name fields into three
 * ordered lists. The string-index methods split a comma-separated string, parse each part as an
 * int and look the names up in the singleton's lists, so the order in Start defines what each
 * number means. The map-screen variant takes only pop-up and button indices and picks one of two
 * map screen names from Data.Instance.online, while the overload that takes names skips the lists
 * entirely. Any index-based call before the singleton's Start has run finds empty lists, and every
 * lookup then throws.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one instance alive across scene loads and turns comma-separated index strings from the UI
/// into screen, pop-up and button names for the analytics service.
/// </summary>
public class DesignEventsSender : MonoBehaviour
{

	/// <summary>
	/// Holds the surviving sender. Unity's overloaded == reports a destroyed object as null, so the
	/// getter and Awake both treat a destroyed sender as absent and look for or accept another one.
	/// </summary>
	private static DesignEventsSender _instance;
	
	public static DesignEventsSender instance
	{
		// Lets callers reach the sender before its Awake has run by finding the one already placed
		// in the scene.
		get
		{
			if (_instance == null)
			{
				// FindObjectOfType returns null when no active sender is loaded, and the next line
				// then dereferences it and throws, so a sender must already be in a loaded scene
				// before the first access.
				_instance = FindObjectOfType<DesignEventsSender>();
				// Marks the whole GameObject persistent. If this runs before that object's own
				// Awake, Awake later finds _instance already equal to itself and does nothing
				// more.
				DontDestroyOnLoad(_instance.gameObject);
			}
			
			return _instance;
		}
	}
	
	
	/// <summary>
	/// The first instance is kept. Any later copy, for example from reloading a scene that contains
	/// one, destroys its whole GameObject so only one sender remains.
	/// </summary>
	void Awake()
	{
		
		// Covers the usual case where no earlier access or earlier sender has claimed the slot.
		if (_instance == null)
		{
			_instance = this;
			// Passing the component marks its GameObject persistent, so this has the same effect
			// as the getter's call on gameObject.
			DontDestroyOnLoad(this);
		}
		else
		{
			// This check stops the sender that the getter already found from destroying itself
			// when its own Awake runs after that access.
			if (this != _instance)
				Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Index-based calls look names up by position, so the order of the Add calls in Start is the
	/// contract. Inserting or reordering an entry shifts every later index and makes existing
	/// senders report the wrong name.
	/// </summary>
	private List<string> screens = new List<string>();
	/// <summary>
	/// All three lists start empty and are filled only in Start, from the field values as they are
	/// at that moment. Changing a name field afterwards does not change what the index-based calls
	/// send.
	/// </summary>
	private List<string> popUps = new List<string>();
	private List<string> buttons = new List<string>();
	
	/// <summary>
	/// These are public fields, so Unity serializes them and a value saved on a scene component
	/// overrides the initializer written here.
	/// </summary>
	public string MAIN_MENU_SCREEN  = "main_menu_screen";
	public string LOCAL_MATCH_CONFIG_SCREEN = "local_match_config_screen";
	public string ONLINE_MATCH_CONFIG_SCREEN = "online_match_config_screen";
	public string IN_GAME_ONLINE_MAP_SCREEN = "in_game_online_map_screen";
	public string IN_GAME_LOCAL_MAP_SCREEN = "in_game_local_map_screen";
	public string PROFILE_SCREEN = "profile_screen";

	/// <summary>
	/// Added first, so pop-up index 0 means no pop-up is open.
	/// </summary>
	public string WITHOUT_POPUP = "without_popup";
	public string MORE_GAMES_POPUP = "more_games_popup";
	public string GET_PREMIUM_POPUP = "get_premium_popup";
	public string END_MULTIPLAYER_MATCH_POPUP = "end_multiplayer_match_popup";
	public string SOUND_POPUP = "sound_popup";
	public string GAME_MODES_POPUP = "game_modes_popup";
	public string LOGIN_POPUP = "login_popup";
	public string FORGOT_PASSWORD_POPUP = "forgot_password_popup";
	public string REGISTER_POPUP = "register_popup";
	public string SUCCESSFUL_REGISTER_POPUP = "successful_register_popup";
	public string REJOIN_MATCH_POPUP = "rejoin_match_popup";
	public string TUTO1_POPUP = "tuto1_popup";
	public string TUTO2_POPUP = "tuto2_popup";
	public string TUTO3_POPUP = "tuto3_popup";
	public string TUTO4_POPUP = "tuto4_popup";
	public string TUTO5_POPUP = "tuto5_popup";
	public string TUTO6_POPUP = "tuto6_popup";
	public string TUTO7_POPUP = "tuto7_popup";
	public string TUTO8_POPUP = "tuto8_popup";
	public string TUTO9_POPUP = "tuto9_popup";
	public string TUTO10_POPUP = "tuto10_popup";
	public string TUTO11_POPUP = "tuto11_popup";
	public string PAYMENT_METHODS_POPUP = "payment_methods_popup";
	public string ERROR_POPUP = "error_popup";
	public string UPDATE_POPUP = "update_popup";
	public string WAITING_PLAYERS_POPUP = "waiting_players_popup";
	public string PLAYERS_CONNECTED_POPUP = "players_connected_popup";
	public string CHOOSE_OBJECTIVES_POPUP = "choose_objectives_popup";
	public string ROOM_POPUP = "room_popup";
	public string ALERT_PANEL_UPSELLING_POPUP = "alert_panel_upselling_popup";
	public string INCORPORATION_CONTINENT_POPUP = "incorporation_continent_popup";
	public string FINALIZE_ATTACK_POPUP = "finalize_attack_popup";
	public string CARDS_POPUP = "cards_popup";
	public string RECONNECTING_POPUP = "reconnecting_popup";
	public string GOT_CARD_POPUP = "got_card_popup";
	public string OBJECTIVES_POPUP = "objectives_popup";
	public string END_GAME_POPUP = "end_game_popup";
	public string ACHIEVEMENTS_UNLOCKED_POPUP = "achievements_unlocked_popup";
	public string ALERT_POPUP = "alert_popup";
	public string MENU_POPUP = "menu_popup";
	public string CONTINENT_BONUS_POPUP = "continent_bonus_popup";
	public string EXCHANGE_TABLE_POPUP = "exchange_table_popup";
	public string OPTIONS_POPUP = "options_popup";
	public string CREDITS_POPUP = "credits_popup";
	public string MAIN_RULES_POPUP = "main_rules_popup";
	public string RULE_CONTENT_POPUP = "rule_content_popup";
	public string CONFIRM_EXIT_MATCH_POPUP = "confirm_exit_match_popup";
	public string CONFIRM_SAVE_MATCH_POPUP = "confirm_save_match_popup";
	public string NOTICE_NEW_GUI_POPUP = "notice_new_gui_popup";
	
	/// <summary>
	/// Analytics receive these string values, not the field names. For example,
	/// OLD_REAGRUPE_OK_BUTTON sends old_reagrupe_done_button and SECRET_OBJETIVES_BUTTON sends
	/// secret_objectives_button.
	/// </summary>
	public string GET_PREMIUM_BUTTON = "get_premium_button";
	public string GET_MONTHLY_SUSCRIPTION_BUTTON = "get_monthly_suscription_button";
	public string GET_QUARTERLY_SUSCRIPTION_BUTTON = "get_quarterly_suscription_button";
	public string GET_ANNUAL_SUSCRIPTION_BUTTON = "get_annual_suscription_button";
	public string PLAY_BUTTON = "play_button";
	public string PROFILE_BUTTON = "profile_button";
	public string TUTORIAL_BUTTON = "tutorial_button";
	public string MORE_GAME_BUTTON = "more_game_button";
	public string CLOSE_SESSION_BUTTON = "close_session_button";
	public string VIP_AREA_BUTTON = "vip_area_button";
	public string PREMIUM_BUTTON = "premium_button";
	public string RESTORE_PURCHASES_BUTTON = "restore_purchases_button";
	public string SOUND_BUTTON = "sound_button";
	public string MUSIC_SLIDER = "music_slider";
	public string EFFECT_SLIDER = "effect_slider";
	public string ACCEPT_BUTTON = "accept_button";
	public string LOCAL_GAME_BUTTON = "local_game_button";
	public string ONLINE_GAME_BUTTON = "online_game_button";
	public string FACEBOOK_BUTTON = "facebook_button";
	public string EMAIL_BUTTON = "email_button";
	public string PASSWORD_BUTTON = "password_button";
	public string LOGIN_BUTTON = "login_button";
	public string FORGOT_PASSWORD_BUTTON = "forgot_password_button";
	public string REGISTER_BUTTON = "register_button";
	public string CLOSE_BUTTON = "close_button";
	public string SEND_EMAIL_BUTTON = "send_email_button";
	public string CONFIRMATION_PASSWORD_BUTTON = "confirmation_password_button";
	public string TERMS_BUTTON = "terms_button";
	public string CONDITION_BUTTON = "condition_button";
	public string PRIVACY_BUTTON = "privacy_button";
	public string BACK_BUTTON = "back_button";
	public string REJOIN_BUTTON = "rejoin_button";
	public string EXIT_BUTTON = "exit_button";
	public string CONTINUE_BUTTON = "continue_button";
	public string FINISH_BUTTON = "finish_button";
	public string MORE_INFORMATION_BUTTON = "more_information_button";
	public string GOOGLE_PLAY_BUTTON = "google_play_button";
	public string CARRIER_BUTTON = "carrier_button";
	public string CANCEL_BUTTON = "cancel_button";
	public string UPDATE_BUTTON = "update_button";
	public string JOIN1_BUTTON = "join1_button";
	public string JOIN2_BUTTON = "join2_button";
	public string JOIN3_BUTTON = "join3_button";
	public string JOIN4_BUTTON = "join4_button";
	public string JOIN5_BUTTON = "join5_button";
	public string JOIN6_BUTTON = "join6_button";
	public string GLOBAL_DOMINATION_BUTTON = "global_domination_button";
	public string SECRET_OBJETIVES_BUTTON = "secret_objectives_button";
	public string HELP_BUTTON = "help_button";
	public string START_BUTTON = "start_button";
	public string PLAY_NOW_BUTTON = "play_now_button";
	public string TERMS_AND_CONDITIONS_BUTTON = "terms_and_condition_button";
	public string CREATE_ROOM_BUTTON = "create_room_button";
	public string JOIN_ROOM_BUTTON = "join_room_button";
	public string NEXT_BUTTON = "next_button";
	public string PLAYERS_BANNER_BUTTON = "players_banner_button";
	public string COUNTRY_NAMES_BUTTON = "country_names_button";
	public string OBJECTIVE_BUTTON = "objective_button";
	public string CARDS_BUTTON = "cards_button";
	public string MENU_BUTTON = "menu_button";
	public string CARDS_CHANGE_BUTTON = "cards_change_button";
	public string FINALIZE_BUTTON = "finalize_button";
	public string INCORPORATION_MINUS_BUTTON = "incorporation_minus_button";
	public string INCORPORATION_PLUS_BUTTON = "incorporation_plus_button";
	public string INCORPORATION_DONE_BUTTON = "incorporation_done_button";
	public string OLD_INCORPORATION_MINUS_BUTTON = "old_incorporation_minus_button";
	public string OLD_INCORPORATION_PLUS_BUTTON = "old_incorporation_plus_button";
	public string OLD_INCORPORATION_OK_BUTTON = "old_incorporation_ok_button";
	public string ATTACK_BUTTON = "attack_button";
	public string OLD_ATTACK_BUTTON = "old_attack_button";
	public string OLD_DONE_ATTACK_BUTTON = "old_done_attack_button";
	public string REAGRUPE_MINUS_BUTTON = "reagrupe_minus_button";
	public string REAGRUPE_PLUS_BUTTON = "reagrupe_plus_button";
	public string REAGRUPE_DONE_BUTTON = "reagrupe_done_button";
	public string OLD_REAGRUPE_MINUS_BUTTON = "old_reagrupe_minus_button";
	public string OLD_REAGRUPE_PLUS_BUTTON = "old_reagrupe_plus_button";
	public string OLD_REAGRUPE_OK_BUTTON = "old_reagrupe_done_button";
	public string MAKE_CHANGE_BUTTON = "make_change_button";
	public string BACK_TO_LOBBY_BUTTON = "back_to_lobby_button";
	public string BACK_TO_MENU_BUTTON = "back_to_menu_button";
	public string ACHIEVEMENT_PLUS_BUTTON = "achievement_plus_button";
	public string SHOW_OBJECTIVES_AND_STATS_BUTTON = "show_objectives_and_stats_button";
	public string CONTINENT_BONUS_BUTTON = "continent_bonus_button";
	public string EXCHANGE_TABLE_BUTTON = "exchange_table_button";
	public string RULES_BUTTON = "rules_button";
	public string OPTIONS_BUTTON = "options_button";
	public string CREDITS_BUTTON = "credits_button";
	
	/// <summary>
	/// The two checkboxes are also looked up through the buttons list, at indices 87 and 88.
	/// </summary>
	public string NEW_GUI_CHECKBOX = "new_gui_checkbox";
	public string DICE_ANIMATION_CHECKBOX = "dice_animation_checkbox";

	/// <summary>
	/// The seven rule buttons take button indices 89 to 95 in the order they are declared here. The
	/// value sent for RULE_INDEX_BUTTON is index_button.
	/// </summary>
	public string RULE_INDEX_BUTTON = "index_button";
	public string RULE_INTRO_BUTTON = "intro_button";
	public string RULE_INSTRUCTIONS_BUTTON = "instructions_button";
	public string RULE_BEGIN_BUTTON = "rule_begin_button";
	public string RULE_CONTINUATION_BUTTON = "rule_continuation_button";
	public string RULE_CONSIDERATIONS_BUTTON = "rule_considerations_button";
	public string RULE_OBJECTIVES_LIST_BUTTON = "rule_objectives_list_button";
	
	/// <summary>
	/// SAVE_BUTTON is button index 96, just before the last entry.
	/// </summary>
	public string SAVE_BUTTON = "save_button";
	public string DONT_SHOW_AGAIN_CHECKBOX = "dont_show_again_toggle";

	/// <summary>
	/// Not added to any list, so it can be sent only through the overload that takes names.
	/// </summary>
	public string SHOW_VIDEO_AD = "show_video_ad";

	// Use this for initialization
	void Start ()
	{
		// Screen indices run 0 to 5, in this order.
		screens.Add(MAIN_MENU_SCREEN);
		// Index 3 is in_game_online_map_screen and index 4 is in_game_local_map_screen.
		// sendDesignEventMapScreen sends these two names directly from the fields rather than
		// through this list.
		screens.Add(LOCAL_MATCH_CONFIG_SCREEN);
		screens.Add(ONLINE_MATCH_CONFIG_SCREEN);
		screens.Add(IN_GAME_ONLINE_MAP_SCREEN);
		screens.Add(IN_GAME_LOCAL_MAP_SCREEN);
		screens.Add(PROFILE_SCREEN);

		// Pop-up indices run 0 to 48. For example, TUTO1_POPUP is 11.
		popUps.Add(WITHOUT_POPUP);
		popUps.Add(MORE_GAMES_POPUP);
		popUps.Add(GET_PREMIUM_POPUP);
		popUps.Add(END_MULTIPLAYER_MATCH_POPUP);
		popUps.Add(SOUND_POPUP);
		popUps.Add(GAME_MODES_POPUP);
		popUps.Add(LOGIN_POPUP);
		popUps.Add(FORGOT_PASSWORD_POPUP);
		popUps.Add(REGISTER_POPUP);
		popUps.Add(SUCCESSFUL_REGISTER_POPUP);
		popUps.Add(REJOIN_MATCH_POPUP);
		popUps.Add(TUTO1_POPUP);
		popUps.Add(TUTO2_POPUP);
		popUps.Add(TUTO3_POPUP);
		popUps.Add(TUTO4_POPUP);
		popUps.Add(TUTO5_POPUP);
		popUps.Add(TUTO6_POPUP);
		popUps.Add(TUTO7_POPUP);
		popUps.Add(TUTO8_POPUP);
		popUps.Add(TUTO9_POPUP);
		popUps.Add(TUTO10_POPUP);
		popUps.Add(TUTO11_POPUP);
		popUps.Add(PAYMENT_METHODS_POPUP);
		popUps.Add(ERROR_POPUP);
		popUps.Add(UPDATE_POPUP);
		popUps.Add(WAITING_PLAYERS_POPUP);
		popUps.Add(PLAYERS_CONNECTED_POPUP);
		popUps.Add(CHOOSE_OBJECTIVES_POPUP);
		popUps.Add(ROOM_POPUP);
		popUps.Add(ALERT_PANEL_UPSELLING_POPUP);
		popUps.Add(INCORPORATION_CONTINENT_POPUP);
		popUps.Add(FINALIZE_ATTACK_POPUP);
		popUps.Add(CARDS_POPUP);
		popUps.Add(RECONNECTING_POPUP);
		popUps.Add(GOT_CARD_POPUP);
		popUps.Add(OBJECTIVES_POPUP);
		popUps.Add(END_GAME_POPUP);
		popUps.Add(ACHIEVEMENTS_UNLOCKED_POPUP);
		popUps.Add(ALERT_POPUP);
		popUps.Add(MENU_POPUP);
		popUps.Add(CONTINENT_BONUS_POPUP);
		popUps.Add(EXCHANGE_TABLE_POPUP);
		popUps.Add(OPTIONS_POPUP);
		popUps.Add(CREDITS_POPUP);
		popUps.Add(MAIN_RULES_POPUP);
		popUps.Add(RULE_CONTENT_POPUP);
		popUps.Add(CONFIRM_EXIT_MATCH_POPUP);
		popUps.Add(CONFIRM_SAVE_MATCH_POPUP);
		popUps.Add(NOTICE_NEW_GUI_POPUP);

		// Button indices follow this order, not the order of the field declarations.
		// GET_ANNUAL_SUSCRIPTION_BUTTON is 2 and GET_QUARTERLY_SUSCRIPTION_BUTTON is 35. The last
		// entry, DONT_SHOW_AGAIN_CHECKBOX, is 97.
		buttons.Add(GET_PREMIUM_BUTTON);
		buttons.Add(GET_MONTHLY_SUSCRIPTION_BUTTON);
		buttons.Add(GET_ANNUAL_SUSCRIPTION_BUTTON);
		// Index 3, the value used in the "0,0,3" example on SendDesignEvent.
		buttons.Add(PLAY_BUTTON);
		buttons.Add(PROFILE_BUTTON);
		buttons.Add(TUTORIAL_BUTTON);
		buttons.Add(MORE_GAME_BUTTON);
		buttons.Add(CLOSE_SESSION_BUTTON);
		buttons.Add(VIP_AREA_BUTTON);
		buttons.Add(PREMIUM_BUTTON);
		buttons.Add(RESTORE_PURCHASES_BUTTON);
		buttons.Add(SOUND_BUTTON);
		buttons.Add(MUSIC_SLIDER);
		buttons.Add(EFFECT_SLIDER);
		buttons.Add(ACCEPT_BUTTON);
		buttons.Add(LOCAL_GAME_BUTTON);
		buttons.Add(ONLINE_GAME_BUTTON);
		buttons.Add(FACEBOOK_BUTTON);
		buttons.Add(EMAIL_BUTTON);
		buttons.Add(PASSWORD_BUTTON);
		buttons.Add(LOGIN_BUTTON);
		buttons.Add(FORGOT_PASSWORD_BUTTON);
		buttons.Add(REGISTER_BUTTON);
		buttons.Add(CLOSE_BUTTON);
		buttons.Add(SEND_EMAIL_BUTTON);
		buttons.Add(CONFIRMATION_PASSWORD_BUTTON);
		buttons.Add(TERMS_BUTTON);
		buttons.Add(CONDITION_BUTTON);
		buttons.Add(PRIVACY_BUTTON);
		buttons.Add(BACK_BUTTON);
		buttons.Add(REJOIN_BUTTON);
		buttons.Add(EXIT_BUTTON);
		buttons.Add(CONTINUE_BUTTON);
		buttons.Add(FINISH_BUTTON);
		buttons.Add(MORE_INFORMATION_BUTTON);
		buttons.Add(GET_QUARTERLY_SUSCRIPTION_BUTTON);
		buttons.Add(GOOGLE_PLAY_BUTTON);
		buttons.Add(CARRIER_BUTTON);
		buttons.Add(CANCEL_BUTTON);
		buttons.Add(UPDATE_BUTTON);
		buttons.Add(JOIN1_BUTTON);
		buttons.Add(JOIN2_BUTTON);
		buttons.Add(JOIN3_BUTTON);
		buttons.Add(JOIN4_BUTTON);
		buttons.Add(JOIN5_BUTTON);
		buttons.Add(JOIN6_BUTTON);
		buttons.Add(GLOBAL_DOMINATION_BUTTON);
		buttons.Add(SECRET_OBJETIVES_BUTTON);
		buttons.Add(HELP_BUTTON);
		buttons.Add(START_BUTTON);
		buttons.Add(PLAY_NOW_BUTTON);
		buttons.Add(TERMS_AND_CONDITIONS_BUTTON);
		buttons.Add(CREATE_ROOM_BUTTON);
		buttons.Add(JOIN_ROOM_BUTTON);
		buttons.Add(NEXT_BUTTON);
		buttons.Add(PLAYERS_BANNER_BUTTON);
		buttons.Add(COUNTRY_NAMES_BUTTON);
		buttons.Add(OBJECTIVE_BUTTON);
		buttons.Add(CARDS_BUTTON);
		buttons.Add(MENU_BUTTON);
		buttons.Add(CARDS_CHANGE_BUTTON);
		buttons.Add(FINALIZE_BUTTON);
		buttons.Add(INCORPORATION_MINUS_BUTTON);
		// Index 63, which is why "0,63" in the map-screen example resolves to
		// incorporation_plus_button.
		buttons.Add(INCORPORATION_PLUS_BUTTON);
		buttons.Add(INCORPORATION_DONE_BUTTON);
		buttons.Add(OLD_INCORPORATION_MINUS_BUTTON);
		buttons.Add(OLD_INCORPORATION_PLUS_BUTTON);
		buttons.Add(OLD_INCORPORATION_OK_BUTTON);
		buttons.Add(ATTACK_BUTTON);
		buttons.Add(OLD_ATTACK_BUTTON);
		buttons.Add(OLD_DONE_ATTACK_BUTTON);
		buttons.Add(REAGRUPE_MINUS_BUTTON);
		buttons.Add(REAGRUPE_PLUS_BUTTON);
		buttons.Add(REAGRUPE_DONE_BUTTON);
		buttons.Add(OLD_REAGRUPE_MINUS_BUTTON);
		buttons.Add(OLD_REAGRUPE_PLUS_BUTTON);
		buttons.Add(OLD_REAGRUPE_OK_BUTTON);
		buttons.Add(MAKE_CHANGE_BUTTON);
		buttons.Add(BACK_TO_LOBBY_BUTTON);
		buttons.Add(BACK_TO_MENU_BUTTON);
		buttons.Add(ACHIEVEMENT_PLUS_BUTTON);
		buttons.Add(SHOW_OBJECTIVES_AND_STATS_BUTTON);
		buttons.Add(CONTINENT_BONUS_BUTTON);
		buttons.Add(EXCHANGE_TABLE_BUTTON);
		buttons.Add(RULES_BUTTON);
		buttons.Add(OPTIONS_BUTTON);
		buttons.Add(CREDITS_BUTTON);
		buttons.Add(NEW_GUI_CHECKBOX);
		buttons.Add(DICE_ANIMATION_CHECKBOX);
		buttons.Add(RULE_INDEX_BUTTON);
		buttons.Add(RULE_INTRO_BUTTON);
		buttons.Add(RULE_INSTRUCTIONS_BUTTON);
		buttons.Add(RULE_BEGIN_BUTTON);
		buttons.Add(RULE_CONTINUATION_BUTTON);
		buttons.Add(RULE_CONSIDERATIONS_BUTTON);
		buttons.Add(RULE_OBJECTIVES_LIST_BUTTON);
		buttons.Add(SAVE_BUTTON);
		buttons.Add(DONT_SHOW_AGAIN_CHECKBOX);
	}
	
	/// <summary>
	/// Expects "screen,popUp,button" indices. For example, "0,0,3" sends main_menu_screen,
	/// without_popup, play_button with value 0.
	/// </summary>
	public void SendDesignEvent(string index)
	{
		// A null index throws here. An empty string splits into a single empty part and is then
		// dropped by the length check.
		string[] aux = index.Split(',');
		
		// Any other number of parts is dropped without sending. A non-numeric part makes int.Parse
		// throw, and an index past the end of its list throws on lookup. Spaces around a number
		// are accepted.
		if(aux.Length != 3)
		{
			// Returns without any log, so a malformed string from the UI sends nothing. A trailing
			// comma, as in "0,0,3,", gives four parts and takes this path.
			return;
		}

		// int.Parse also accepts a leading sign, but a negative index then throws
		// ArgumentOutOfRangeException in the lookup below, just as an index past the end does.
		int screen = int.Parse(aux[0]);
		int popUp = int.Parse(aux[1]);
		int button = int.Parse(aux[2]);

		// Lookups go through the singleton's lists rather than this object's, so a call on a
		// duplicate still resolves through the lists that Start filled.
		AnalyticsManager.instance.SendDesignEvents(instance.screens[screen], instance.popUps[popUp], instance.buttons[button], 0);
	}

	/// <summary>
	/// Sends the names as given, with no check against the lists.
	/// </summary>
	public void SendDesignEvent(string screen, string popUp, string button, float value = 0)
	{
		// Unlike the index-based methods, this passes the caller's value through instead of 0.
		// Null or empty names are handed on unchanged. A call with a single string argument binds
		// to the index overload, because screen, popUp and button have no defaults.
		AnalyticsManager.instance.SendDesignEvents(screen, popUp, button, value);
	}

	/// <summary>
	/// Expects "popUp,button" indices. The screen is taken from whether the match is online. For
	/// example, "0,63" in a local match sends in_game_local_map_screen, without_popup,
	/// incorporation_plus_button.
	/// </summary>
	public void sendDesignEventMapScreen(string index)
	{
		// Follows the same parsing rules as the three-part overload: null throws, a wrong part
		// count returns quietly, and non-numeric or out-of-range numbers throw.
		string[] aux = index.Split(',');
		
		// A three-part string meant for SendDesignEvent is dropped here rather than being read as
		// pop-up and button.
		if(aux.Length != 2)
		{
			return;
		}
		
		// The first part indexes popUps and the second indexes buttons, with no screen index, so
		// "0,63" means without_popup and incorporation_plus_button.
		int popUp = int.Parse(aux[0]);
		int button = int.Parse(aux[1]);

		string screen;
		// The flag is read when the event is sent, so the screen follows the online state at that
		// moment, not at Start.
		if (Data.Instance.online) {
			// The name is read from the singleton's field, so a value serialized on that component
			// takes effect even when this method runs on another copy.
			screen = instance.IN_GAME_ONLINE_MAP_SCREEN;
		} else {
			screen = instance.IN_GAME_LOCAL_MAP_SCREEN;
		}
		
		// As in the three-part overload, the value is fixed at 0, and pop-up and button resolve
		// through the singleton's lists.
		AnalyticsManager.instance.SendDesignEvents(screen, instance.popUps[popUp], instance.buttons[button], 0);
	}
}
