/*
 * Enumerates card kinds with explicit values zero through three, including a joker.
 */
using UnityEngine;

public enum CardType {
	SHIP=0,
	CANNON=1,
	BALOON=2,
	JOKER=3,
};
