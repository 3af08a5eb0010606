/*
 * Holds the settings table and mode flags for the next match in one persistent object; each
 * Set...AndStart method records the table and flags, then loads the Map scene.
 */
using UnityEngine;
using System.Collections;

public class Data : MonoBehaviour {

	private static Data instance;
	/// <summary>
	/// Reuses a Data already in the scene or creates one marked DontDestroyOnLoad, so the values
	/// outlive the scene change.
	/// </summary>
	public static Data Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType<Data>();
				if(instance == null) {
					GameObject dataGO = new GameObject("Data", typeof(Data));
					DontDestroyOnLoad(dataGO);
					instance = dataGO.GetComponent<Data>();
				}
			}

			return instance;
		}
	}

	public Hashtable ht;
	public string matchId;
	public bool online;
	public bool rejoining;
	public bool savedGame;
	public bool anyHuman;

	public void SetOfflineAndStart (Hashtable gameSettingsHt) {
		ht = gameSettingsHt;
		online = false;
		savedGame = false;
		Application.LoadLevel ("Map");
	}

	public void SetOnlineAndStart (string matchId, Hashtable gameSettingsHt) {
		ht = gameSettingsHt;
		this.matchId = matchId;
		online = true;
		savedGame = false;
		Application.LoadLevel ("Map");
	}

	public void SetSavedGameAndStart (Hashtable gameSettingsHt) {
		online = false;
		savedGame = true;
		ht = gameSettingsHt;
		Application.LoadLevel ("Map");
	}
}
