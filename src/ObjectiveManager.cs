using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The secret objectives: a small fixed set, each asking for whole continents or a number of
/// nations in continents, and the common objective every player also has.
/// </summary>
public class ObjectiveManager {

	// Nations owned that meet the common objective (commonObjectiveText).
	public const int COMMON_OBJECTIVE_NATION_COUNT = 30;

	// In a requirement, the whole continent.
	private const int ALL = -1;

	private class Objective {
		public string descriptionKey;
		public CardType type;
		public contName[] continents;
		public int[] nationCounts;

		public Objective(string descriptionKey, CardType type, contName[] continents, int[] nationCounts){
			this.descriptionKey = descriptionKey;
			this.type = type;
			this.continents = continents;
			this.nationCounts = nationCounts;
		}
	}

	private static readonly Objective[] objectives = {
		new Objective("ObjectiveAfrica5NorthAmerica4Europe", CardType.CANNON,
			new contName[]{contName.AFRICA, contName.AMENORTE, contName.EUROPA}, new int[]{ALL, 5, 4}),
		new Objective("ObjectiveAsia2SouthAmerica", CardType.BALOON,
			new contName[]{contName.ASIA, contName.AMESUR}, new int[]{ALL, 2}),
		new Objective("ObjectiveEurope4Asia2SouthAmerica", CardType.SHIP,
			new contName[]{contName.EUROPA, contName.ASIA, contName.AMESUR}, new int[]{ALL, 4, 2}),
		new Objective("ObjectiveNorthAmerica2Oceania4Asia", CardType.CANNON,
			new contName[]{contName.AMENORTE, contName.OCEANIA, contName.ASIA}, new int[]{ALL, 2, 4}),
		new Objective("Objective2Oceania2Africa2SouthAmerica3Europe4NorthAmerica3Asia", CardType.BALOON,
			new contName[]{contName.OCEANIA, contName.AFRICA, contName.AMESUR, contName.EUROPA, contName.AMENORTE, contName.ASIA},
			new int[]{2, 2, 2, 3, 4, 3}),
		new Objective("ObjectiveOceaniaNorthAmerica2Europe", CardType.SHIP,
			new contName[]{contName.OCEANIA, contName.AMENORTE, contName.EUROPA}, new int[]{ALL, ALL, 2}),
		new Objective("ObjectiveSouthAmericaAfrica4Asia", CardType.CANNON,
			new contName[]{contName.AMESUR, contName.AFRICA, contName.ASIA}, new int[]{ALL, ALL, 4}),
		new Objective("ObjectiveOceaniaAfrica5NorthAmerica", CardType.BALOON,
			new contName[]{contName.OCEANIA, contName.AFRICA, contName.AMENORTE}, new int[]{ALL, ALL, 5}),
	};

	private static ObjectiveManager instance;

	public static ObjectiveManager Instance {
		get {
			if (instance == null) {
				instance = new ObjectiveManager ();
			}
			return instance;
		}
	}

	// Objectives not yet given out in this match.
	private List<int> availableObjectives = new List<int> ();

	/// <summary>
	/// Prepares the set for a match; there are more objectives than seats, so each player can get
	/// a different one.
	/// </summary>
	public void Init(int playerCount){
		availableObjectives.Clear ();
		for (int i = 0; i < objectives.Length; i++) {
			availableObjectives.Add (i);
		}
	}

	public int PickObjective(Player player){
		int index = Mathf.Abs (Arc4RandomNumberGenerator.CryptographicallyRandomNumber ()) % availableObjectives.Count;
		int objectiveId = availableObjectives [index];
		availableObjectives.RemoveAt (index);
		return objectiveId;
	}

	public static string getDescription(int objectiveId){
		return Localization.Instance.Localize (objectives [objectiveId].descriptionKey);
	}

	public static CardType getType(int objectiveId){
		return objectives [objectiveId].type;
	}

	/// <summary>
	/// 1 when the objective asks for the whole continent, 2 when it asks for some of its nations,
	/// else 0.
	/// </summary>
	public static int getContinentToConquer(int objectiveId, Continent continent){
		Objective objective = objectives [objectiveId];
		for (int i = 0; i < objective.continents.Length; i++) {
			if (objective.continents [i] == continent.contName) {
				return objective.nationCounts [i] == ALL ? 1 : 2;
			}
		}
		return 0;
	}

	/// <summary>
	/// True when the player meets its secret objective or the common one.
	/// </summary>
	public bool IsObjectiveAchieved(Player player){
		if (player.NationsOwned.Count >= COMMON_OBJECTIVE_NATION_COUNT) {
			return true;
		}

		Objective objective = objectives [player.objectiveId];
		for (int i = 0; i < objective.continents.Length; i++) {
			Continent continent = player.game.map.getContinentByContName (objective.continents [i]);
			if (objective.nationCounts [i] == ALL) {
				if (!continent.IsOwnedBy (player)) {
					return false;
				}
			} else if (continent.GetNationCountOwnedBy (player) < objective.nationCounts [i]) {
				return false;
			}
		}
		return true;
	}
}
