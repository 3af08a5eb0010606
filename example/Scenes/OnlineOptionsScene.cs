/*
 * Builds the online-options scene in code. The online controller gets its main panel, room list
 * and panels. The create-room controller then reuses the online controller's main, create-room and
 * room-created panels instead of making its own, so both hold the same objects. Room() gives a
 * LobbyRoom six seats and serves both the room-list template and the single room in the
 * room-created panel. The store, alert, mini-alert and help controllers go last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// OnlineOptions: OnlineGameOptionsViewController (main panel, room list with a LobbyRoom prefab,
	/// automatch panels) and CreateRoomViewController (mode choice, waiting room whose LobbyRoom holds six
	/// RoomParticipant, positions 0-5), sharing the main, create-room and room-created panels; the
	/// upselling, store, alert and mini-alert controllers and the help stand-in.
	/// </summary>
	public static class OnlineOptionsScene
	{
		public static void Build()
		{
			Managers.IfAbsent();
			GameObject canvas = Kit.Obj("Canvas");
			OnlineGameOptionsViewController online = Kit.New<OnlineGameOptionsViewController>("OnlineGameOptionsViewController", canvas);
			GameObject o = online.gameObject;
			online.mainPanel = Kit.Obj("MainPanel", o);
			online.seeRooms = Kit.New<Button>("SeeRooms", online.mainPanel);
			Kit.OnClick(online.seeRooms, online, "SeeRooms");
			online.userName = Kit.New<Text>("UserName", online.mainPanel);
			online.userRank = Kit.New<Text>("UserRank", online.mainPanel);
			online.roomsAvailable = Kit.New<Text>("RoomsAvailable", online.mainPanel);
			online.roomsPlaying = Kit.New<Text>("RoomsPlaying", online.mainPanel);
			online.lobbyRooms = Kit.Obj("LobbyRooms", o, false);
			online.roomsContainer = Kit.Obj("RoomsContainer", online.lobbyRooms);
			online.createRoomPanel = Kit.Obj("CreateRoomPanel", o, false);
			online.roomCreatedPanel = Kit.Obj("RoomCreated", o, false);

			GameObject lobbyRoom = Kit.Prefab("LobbyRoom");
			// The LobbyRoom template gets its six seats before being stored as the room-list
			// prefab.
			Room(lobbyRoom);
			online.lobbyRoomPrefab = lobbyRoom;

			CreateRoomViewController create = Kit.New<CreateRoomViewController>("CreateRoomViewController", canvas);
			create.MainPanel = online.mainPanel;
			create.createRoomPanel = online.createRoomPanel;
			create.RoomCreated = online.roomCreatedPanel;
			create.chooseGamemode = Kit.Obj("ChooseGamemode", online.createRoomPanel);
			// Both game-mode buttons run SetGameType and differ only by the argument, 0 or 1. A
			// click command must give that argument to pick one of the buttons.
			Kit.OnClick(Kit.New<Button>("WorldDomination", create.chooseGamemode), create, "SetGameType", 0);
			Kit.OnClick(Kit.New<Button>("SecretObjectives", create.chooseGamemode), create, "SetGameType", 1);
			create.finalBoard = Kit.Obj("FinalBoard", online.createRoomPanel, false);
			create.title = Kit.New<Text>("Title", online.createRoomPanel);
			create.prevBtn = Kit.New<Button>("Previous", online.createRoomPanel);
			create.nextBtn = Kit.New<Button>("Next", online.createRoomPanel);
			Kit.OnClick(create.prevBtn, create, "Previous");
			Kit.OnClick(create.nextBtn, create, "Next");
			create.singleRoom = Room(Kit.Obj("SingleRoom", online.roomCreatedPanel));
			create.beginButton = Kit.New<Button>("Begin", online.roomCreatedPanel);
			Kit.OnClick(create.beginButton, create, "Begin");
			// Back runs Previous, the same method as the Previous button.
			Kit.OnClick(Kit.New<Button>("Back", online.roomCreatedPanel), create, "Previous");
			create.spinner = Kit.Obj("Spinner", online.roomCreatedPanel, false);
			// The online upselling controller is built on this canvas and handed to the
			// create-room controller.
			create.onlineUpsellingController = Upselling.Build<OnlineUpsellingController>(canvas);

			Kit.New<StoreController>("StoreController", canvas);
			Alerts.Build(canvas);
			MiniAlertViewController mini = Kit.New<MiniAlertViewController>("MiniAlertViewController", canvas);
			mini.msg = Kit.New<Text>("Msg", mini.gameObject);
			mini.imgBg = Kit.New<Image>("Bg", mini.gameObject);
			mini.velocity = 1;
			mini.duration = 2;
			Kit.New<HelpShiftController>("HelpShiftController", canvas);
		}

		/// <summary>A LobbyRoom with six seats, positions 0-5.</summary>
		static LobbyRoom Room(GameObject go)
		{
			LobbyRoom room = Kit.Add<LobbyRoom>(go);
			// Seat i gets position i and a reference back to the room, so participants[i].position
			// equals i for 0 to 5.
			room.participants = new RoomParticipant[6];
			for (int i = 0; i < 6; i++)
			{
				RoomParticipant seat = Kit.New<RoomParticipant>("Participant" + i, go);
				seat.position = i;
				seat.lobbyRoom = room;
				seat.open = Kit.Obj("Open", seat.gameObject);
				seat.available = Kit.Obj("Available", seat.gameObject);
				seat.textBackground = Kit.Obj("TextBackground", seat.gameObject);
				seat.localPlayerImg = Kit.New<Image>("LocalPlayerImg", seat.gameObject).gameObject;
				// The local-player image is hidden on every seat.
				seat.localPlayerImg.SetActive(false);
				room.participants[i] = seat;
			}
			return room;
		}
	}
}
