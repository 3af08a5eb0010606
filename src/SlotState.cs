/*
 * Enumerates four slot states: open, human, CPU or closed, with OPEN at zero.
 */
using UnityEngine;

public enum SlotState{
	OPEN,
	HUMAN,
	CPU,
	CLOSED
};
