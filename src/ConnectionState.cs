/*
 * Enumerates three connection states; CONNECTED is zero and the default.
 */
using UnityEngine;

public enum ConnectionState{
	CONNECTED,
	RECONNECTING,
	SYNCHING
};
