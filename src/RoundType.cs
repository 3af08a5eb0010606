/*
 * Enumerates four round kinds, numbered from zero in declaration order.
 */
using UnityEngine;

public enum RoundType{
	FIRST_REINFORCEMENTS_ROUND,
	SECOND_REINFORCEMENTS_ROUND,
	FIRST_ATTACK_ROUND,
	NORMAL_ROUND
};
