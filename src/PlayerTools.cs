/*
 * Enumerates seven player tools, numbered from zero in declaration order.
 */
using UnityEngine;

public enum PlayerTools {
	PLACE_TROOP_TOOL = 0,
	ATTACK_NATION_TOOL,
	MOVE_TROOP_TOOL,
	FORTIFY_TROOP_TOOL,
	MESSAGE_TOOL,
	CARDS_TOOL,
	CONTINENT_REINFORCEMENTS_TOOL
};
