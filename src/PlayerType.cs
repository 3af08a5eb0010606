/*
 * Enumerates player types; TOTAL_PLAYER_TYPE, at three, equals the count of members before it.
 */
using UnityEngine;

public enum PlayerType {
	HUMAN_PLAYER_TYPE,
	CPU_PLAYER_TYPE,
	NONE_PLAYER_TYPE,
	TOTAL_PLAYER_TYPE
};
