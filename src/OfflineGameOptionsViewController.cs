/*
 * Collects the offline match setup. Each player cell adjusts the human count, the chosen mode sets
 * the minimum number of seats, and the start button unlocks only with enough seats and at least
 * one human. StartGame turns the occupied cells into parallel name, type and colour lists, picks
 * the mode from the minimum, plays a video ad, and hands the table to Data to begin the game.
 * Without premium, the restriction buttons are shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OfflineGameOptionsViewController : MonoBehaviour {
	
	public static OfflineGameOptionsViewController Instance
	{
		get { return FindObjectOfType(typeof(OfflineGameOptionsViewController)) as OfflineGameOptionsViewController; }
	}
	
	public ArrayList playerNames;
	public ArrayList playerTypes;
	public ArrayList playerColors;
	public int playerAmount;
	public int minPlayerQty = 2;
	public Button StartButton;
	public OptionsPlayerCell[] players;
	public int humans = 0;

	public bool restricted = false;
	public Button[] restrictionButtons;
	
	private void Awake()
	{
		playerNames = new ArrayList(3);
		playerTypes = new ArrayList(3);
		playerColors = new ArrayList(3);
	}

	void Start()
	{
		if(!Premium.HasPremium())
		{
			restricted = true;
			SetUpRestricted();
		}
	}
	
	void Update()
	{
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			Back();
		}
		
		if(StartButton != null){
			// Checked every frame; for example, 3 seats with 0 humans keeps the button disabled.
			if(playerAmount >= minPlayerQty && humans > 0)
				StartButton.interactable = true;
			else
				StartButton.interactable = false;
		}
	}
	
	/// <summary>
	/// Counter with no bounds, read by Update to gate the start button, so adds and removes must be
	/// paired.
	/// </summary>
	public void addHuman()
	{
		humans++;
	}
	public void removeHuman()
	{
		humans--;
	}

	// Mode buttons: secret objectives (1) need four seats, world domination (0) two.
	public void SetGameType(int gameType)
	{
		// StartGame reverses this mapping: a minimum of 2 means strategic, anything else means
		// objective.
		minPlayerQty = (GameType)gameType == GameType.OBJECTIVE_GAME_TYPE ? 4 : 2;
	}
	
	public void Back()
	{
		
		Application.LoadLevel("Menu");
	}

	public void StartGame()
	{
		foreach(OptionsPlayerCell cell in players)
		{
			// Empty seats are skipped. The three lists stay index-aligned, so entry i of names,
			// types and colours describes the same player, and the cell's position serves as its
			// colour.
			if(cell.cpu || cell.human)
			{
				playerNames.Add(cell.playerName.text);
				
				if(cell.human)
				{
					playerTypes.Add((int)PlayerType.HUMAN_PLAYER_TYPE);
				}
				else
				{
					playerTypes.Add((int)PlayerType.CPU_PLAYER_TYPE);
				}
				
				playerColors.Add(cell.position);
			}
		}
		
		
		Hashtable data = new Hashtable();
		data.Add("Offline", true);
		data.Add("PlayerTypes", playerTypes);
		data.Add("PlayerNames", playerNames);
		data.Add("PlayerColors", playerColors);
		if (minPlayerQty == 2)
			data.Add("GameType", GameType.STRATEGIC_GAME_TYPE);
		else
			data.Add("GameType", GameType.OBJECTIVE_GAME_TYPE);

        PublicityController.Instance.ShowVideoAd();
        DesignEventsSender.instance.SendDesignEvent(DesignEventsSender.instance.LOCAL_MATCH_CONFIG_SCREEN, DesignEventsSender.instance.WITHOUT_POPUP, DesignEventsSender.instance.SHOW_VIDEO_AD, 0);
        Widow.Analytics.Analytics.AdEvent(new Widow.Analytics.AnalyticsBuilder().Add(Widow.Analytics.DataType.AdType, "Video").Add(Widow.Analytics.DataType.AdConclusion, "Mostrar"));
		
		Data.Instance.SetOfflineAndStart(data);
	}

	private void SetUpRestricted()
	{
		foreach(Button b in restrictionButtons)
		{
			b.gameObject.SetActive(true);
		}
	}
	
	public void SetUpUnrestricted()
	{
		foreach(Button b in restrictionButtons)
		{
			b.gameObject.SetActive(false);
		}
	}

    public void OpenHelp()
    {
        FindObjectOfType<HelpShiftController>().onShowFAQsClick();
    }
	
	public void OpenLink(string url)
	{
		Application.OpenURL(url);
	}
}
