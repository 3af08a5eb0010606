using UnityEngine;

/// <summary>
/// STRATEGIC_GAME_TYPE is 0, the value an unset field holds.
/// </summary>
public enum GameType{
	STRATEGIC_GAME_TYPE,
	OBJECTIVE_GAME_TYPE
};
