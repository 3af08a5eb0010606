/*
 * Enumerates video zone kinds with fixed values: none, interstitial and V4VC.
 */
using UnityEngine;

public enum ADCVideoZoneType {
	None = 0,
	Interstitial = 1,
	V4VC = 2,
};
