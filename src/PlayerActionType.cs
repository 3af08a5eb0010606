/*
 * Enumerates eight player actions, numbered from zero in declaration order.
 */
using UnityEngine;

public enum PlayerActionType
{
	PLACE_TROOP_ACTION = 0,
	ATTACK_ACTION,
	END_TURN_ACTION,
	MOVE_TROOPS_ACTION,
	SET_PLAYER_PHASE_ACTION,
	GIVE_CARD_ACTION,
	SINGLE_NATION_REINFORCEMENT_ACTION,
	REINFORCE_AND_DELETE_CARDS_ACTION
};
