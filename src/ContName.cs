/*
 * Enumerates six continent identifiers, numbered zero to five in declaration order.
 */
using UnityEngine;

public enum contName{
	AMESUR,
	AMENORTE,
	AFRICA,
	OCEANIA,
	ASIA,
	EUROPA
};
