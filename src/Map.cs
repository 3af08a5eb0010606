/*
 * Builds the whole board from JSON in one Awake. It reads the reinforcement counts first, then
 * creates one child object per continent, then one object per nation under its continent. Borders
 * are added last, in a second pass. Continents and nations are stored in arrays indexed by their
 * enum value and id, which the lookups and islandsOwner read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The board, beside Game on the object named "Game". When it awakes it builds every nation and
/// continent from the map data (Resources/MapData), so they exist before any Start.
/// </summary>
public class Map : MonoBehaviour {

	public const string DATA_RESOURCE = "MapData";

	// Ordered by nationId: nations[id].nationId == id.
	public Nation[] nations;
	// Ordered by contName.
	public Continent[] continents;
	public int initialReinforcementCount;
	public int minRoundReinforcementCount;

	void Awake () {
		TextAsset asset = Resources.Load(DATA_RESOURCE, typeof(TextAsset)) as TextAsset;
		Hashtable data = MiniJsonExtensions.hashtableFromJson(asset.text);

		initialReinforcementCount = int.Parse(data["initialReinforcementCount"].ToString());
		minRoundReinforcementCount = int.Parse(data["minRoundReinforcementCount"].ToString());

		ArrayList continentsData = data["continents"] as ArrayList;
		// Each continent lands at its contName value, so the data must hold exactly the continents
		// whose values run from 0 to one less than their count.
		continents = new Continent[continentsData.Count];
		foreach (Hashtable continentData in continentsData) {
			contName name = (contName)System.Enum.Parse(typeof(contName), continentData["contName"].ToString());
			GameObject continentObject = new GameObject(continentData["localizationKey"].ToString());
			continentObject.transform.SetParent(transform);
			Continent continent = continentObject.AddComponent<Continent>();
			continent.contName = name;
			continent.localizationKey = continentData["localizationKey"].ToString();
			continent.value = int.Parse(continentData["value"].ToString());
			continent.nations = new List<Nation>();
			continents[(int)name] = continent;
		}

		ArrayList nationsData = data["nations"] as ArrayList;
		nations = new Nation[nationsData.Count];
		foreach (Hashtable nationData in nationsData) {
			Continent continent = getContinentByContName((contName)System.Enum.Parse(typeof(contName), nationData["continent"].ToString()));
			// The SpriteRenderer and the child TextMesh are what Nation's Owner and Troops setters
			// draw on, so they must exist before Troops is first set below.
			GameObject nationObject = new GameObject(nationData["localizationKey"].ToString(), typeof(SpriteRenderer));
			nationObject.transform.SetParent(continent.transform);
			GameObject troopsObject = new GameObject("Troops", typeof(TextMesh));
			troopsObject.transform.SetParent(nationObject.transform);

			Nation nation = nationObject.AddComponent<Nation>();
			nation.nationId = int.Parse(nationData["id"].ToString());
			nation.localizationKey = nationData["localizationKey"].ToString();
			nation.island = (bool)nationData["island"];
			nation.continent = continent;
			nation.connections = new List<Nation>();
			nation.Troops = 0;
			continent.nations.Add(nation);
			// Nation ids must likewise be unique and run from 0 to count minus one, or a slot is
			// overwritten or the index fails.
			nations[nation.nationId] = nation;
		}

		// A second pass is needed because an entry may name a nation that comes later in the data;
		// each border is added only in the direction listed.
		foreach (Hashtable nationData in nationsData) {
			Nation nation = nations[int.Parse(nationData["id"].ToString())];
			foreach (object connectionId in nationData["connections"] as ArrayList) {
				nation.connections.Add(nations[int.Parse(connectionId.ToString())]);
			}
		}
	}

	/// <summary>
	/// Scans rather than indexing, and returns null for an id that no nation has.
	/// </summary>
	public Nation GetNationWithId (int nationId) {
		foreach (Nation nation in nations) {
			if (nation.nationId == nationId) {
				return nation;
			}
		}
		return null;
	}

	public Continent getContinentByContName (contName name) {
		foreach (Continent continent in continents) {
			if (continent.contName == name) {
				return continent;
			}
		}
		return null;
	}

	/// <summary>
	/// True when the player owns every island.
	/// </summary>
	public bool islandsOwner (Player player) {
		// Also true when the board has no islands.
		foreach (Nation nation in nations) {
			if (nation.island && nation.Owner != player) {
				return false;
			}
		}
		return true;
	}
}
