using UnityEngine;

// CUIDADO !!! si se editan se desordena el enum de IN_GAME_OBJECTIVE
public enum winReason {
	/// <summary>
	/// ELIMINATION is 0, OBJECTIVE is 1 and COMON_OBJECTIVE is 2.
	/// </summary>
	ELIMINATION,
	OBJECTIVE,
	COMON_OBJECTIVE
};
