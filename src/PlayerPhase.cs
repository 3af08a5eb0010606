/*
 * Enumerates eight player phases, NOTHING being zero and the default value.
 */
using UnityEngine;

public enum PlayerPhase 
{
	NOTHING,
	REINFORCEMENTS,
	CONTINENT_REINFORCEMENTS,
	ATTACK,
	MOVING_TROOPS,
	FORTIFY,
	CARDS,
	END_TURN
};
