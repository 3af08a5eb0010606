using UnityEngine;

// si se cambia este enum cambiar las imagenes de lost popUp
public enum LostReason {
	/// <summary>
	/// NO_REASON is 0, the value an unset field holds.
	/// </summary>
	NO_REASON = 0,
	LOST_REASON_DISCONNECT = 1,
	LOST_REASON_KILLED = 2,
	LOST_REASON_OTHER_PLAYER_OBJECTIVE_ACHIEVED = 3,
	LOST_REASON_INVALID = 4
}
