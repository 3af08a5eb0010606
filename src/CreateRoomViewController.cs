using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Widow.Analytics;
/// <summary>
/// Drives the custom room flow: mode choice, creation request, waiting room and match start. Entry
/// is limited to premium players.
/// </summary>
public class CreateRoomViewController : MonoBehaviour
{
    public static CreateRoomViewController Instance
    {
        get
        {
            return FindObjectOfType(typeof(CreateRoomViewController)) as CreateRoomViewController;
        }
    }

    public OnlineUpsellingController onlineUpsellingController;

    /// <summary>
    /// Navigation buttons
    /// </summary>
    public Button prevBtn;
    public Button nextBtn;
    /// <summary>
    /// The gameobject for selecting created rooms
    /// </summary>
    public GameObject createRoomPanel;
    /// <summary>
    /// Gameobject for oranization of the different online panels
    /// </summary>
    public GameObject MainPanel;
    /// <summary>
    /// GameObject for the choose mode section
    /// </summary>
    public GameObject chooseGamemode;
    /// <summary>
    /// Gameobject for the last creation section
    /// </summary>
    public GameObject finalBoard;
    /// <summary>
    /// Gameobject for the waiting room (last stage)
    /// </summary>
    public GameObject RoomCreated;
    /// <summary>
    /// Gameobject to store a lobby room
    /// </summary>
    public LobbyRoom singleRoom;
    /// <summary>
    /// Sprites used to display player #'s
    /// </summary> 
    public Sprite Pc;
    public Sprite PcPr;

    public Sprite join;
    public Sprite joinPr;

    public Sprite closed;
    public Sprite closedPr;

    public Sprite PlusIcon;
    public Sprite SwordsIcon;
    /// <summary>
    /// Button for enabling the room once it has been created
    /// </summary>
    public Button beginButton;
    /// <summary>
    /// This spinner is just used to prevent users from trying to proceed while the room is being created
    /// </summary>
    public GameObject spinner;
    /// <summary>
    /// The states to which the participants can be set to
    /// </summary>
    public int blockedUsers;
    /// <summary>
    /// Text on the top of the rooms creation panel
    /// </summary>
    public Text title;
    /// <summary>
    /// The kind of match to be created
    /// </summary>
    public GameType gameType;

    /// <summary>
    /// this calls shows the creation panel.
    /// </summary>
    /// 
    public void Show()
    {
        // Non-premium players get the upsell instead of the creation panel.
        if (Premium.HasPremium())
        {
            MainPanel.gameObject.SetActive(false);
            createRoomPanel.gameObject.SetActive(true);
        }
        else
        {
            onlineUpsellingController.ShowUpselling();
        }
    }

    /// <summary>
    /// Mode buttons: 0 world domination, 1 secret objectives
    /// </summary>
    public void SetGameType(int gameType)
    {
        this.gameType = (GameType)gameType;
    }

    /// <summary>
    /// Comes back to the selection panel
    /// </summary>
    public void Previous()
    {
        // A non-premium player leaves by joining "nomansland". The leaving flag is set before the
        // join is sent.
        if (!Premium.HasPremium())
        {
            OnlineGameOptionsViewController.Instance.leavingAutomatchLobby = true;
            Online.Send(new System.Collections.Hashtable() {
                    { "Command", "JoinRoom" },
                    { "RoomId", "nomansland" }
                });
        }
        else if (RoomCreated.activeSelf)
        {
            // Backing out of the waiting room cancels the room. Both waiting flags are cleared
            // before the leave request goes out.
            OnlineGameOptionsViewController online = OnlineGameOptionsViewController.Instance;
            online.waitingForLobbyCreation = false;
            online.waitingForMainLobby = false;
            //Canceling the created room
            Online.Send(new System.Collections.Hashtable() {
                    { "Command", "JoinRoom" },
                    { "RoomId", "nomansland" }
                });

            GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
            GoogleAnalytics.Client.SetEventCategory("Mesas");
            GoogleAnalytics.Client.SetEventAction("Personalizada");
            GoogleAnalytics.Client.SetEventLabel("Cancelacion");
            GoogleAnalytics.Client.SetUserId();
            GoogleAnalytics.Client.Send();

            // Restores the mode choice screen and the navigation buttons that Next hid.
            title.text = Localization.Instance.Localize("GameMode");
            chooseGamemode.SetActive(true);
            finalBoard.SetActive(false);
            createRoomPanel.SetActive(true);
            RoomCreated.SetActive(false);
            nextBtn.gameObject.SetActive(true);
            prevBtn.gameObject.SetActive(true);
        }
        else
        {
            // From mode choice, back simply returns to the main online panel.
            createRoomPanel.SetActive(false);
            MainPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Creates a new room and shows the waiting room
    /// </summary>
    public void Next()
    {
        // Navigation stays hidden while the request is pending, so the room cannot be requested
        // twice or left mid-request.
        nextBtn.gameObject.SetActive(false);
        prevBtn.gameObject.SetActive(false);
        // Show loading text
        title.text = Localization.Instance.Localize("Loading");
        // Hide the selection index
        chooseGamemode.SetActive(false);

        finalBoard.SetActive(true);

        // Six slots, all sent in state 0 (available). The creator claims slot 0 through Data.
        System.Collections.Hashtable[] slots = new System.Collections.Hashtable[6];
        for (int i = 0; i < 6; i++)
        {
            slots[i] = new System.Collections.Hashtable
            {
                { "SlotState", (int)SlotState.OPEN },
            };
        }

        Online.Send(new System.Collections.Hashtable() {
                { "Command", "CreateMatchLobby" }, //command name
                { "GameType", (int)gameType },
                { "Slots", slots }, //order slots
                {   "Data", new System.Collections.Hashtable
                    {
                        { "Slot", 0 }, //put me in the slot 0
                        { "Username", PlayerPrefs.GetString("PlayerName") }, //my username
                        { "UserId", PlayerPrefs.GetString("PlayerID") }, //my id
                    }
                }
            });

        // Creating a room always shows a video ad and reports it to analytics.
        PublicityController.Instance.ShowVideoAd();
        AnalyticsBuilder ab = new AnalyticsBuilder();
        ab.Add(DataType.AdType, "Video").Add(DataType.AdConclusion, "Mostrar");
        Analytics.AdEvent(ab);

        DesignEventsSender.instance.SendDesignEvent(DesignEventsSender.instance.ONLINE_MATCH_CONFIG_SCREEN, DesignEventsSender.instance.ROOM_POPUP, DesignEventsSender.instance.SHOW_VIDEO_AD, 0);

        GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
        GoogleAnalytics.Client.SetEventCategory("Mesas");
        GoogleAnalytics.Client.SetEventAction("Personalizada");
        GoogleAnalytics.Client.SetEventLabel("Creacion");
        GoogleAnalytics.Client.SetUserId();
        GoogleAnalytics.Client.Send();

        // Set only after the request and all tracking calls have been sent.
        OnlineGameOptionsViewController.Instance.waitingForLobbyCreation = true;
    }

    public void Begin()
    {
        // Start the match
        spinner.SetActive(true);
        Online.Send(new System.Collections.Hashtable()
                { { "Command", "StartMatch" } });

            GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
            GoogleAnalytics.Client.SetEventCategory("Mesas");
            GoogleAnalytics.Client.SetEventAction("Personalizada");
            GoogleAnalytics.Client.SetEventLabel("Comienzo");
            GoogleAnalytics.Client.SetUserId();
            GoogleAnalytics.Client.Send();
    }

    /// <summary>
    /// Displays the waiting room once the room has been created
    /// </summary>
    public void MatchCreated()
    {
        // Swaps the creation panel for the waiting room. Previous checks RoomCreated.activeSelf to
        // decide whether back cancels the room.
        createRoomPanel.SetActive(false);
        RoomCreated.SetActive(true);
    }
}
