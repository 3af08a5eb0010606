/*
 * Switches the origin player to the stored phase and updates the status label; SaveState stores
 * the phase as its integer value.
 */
using UnityEngine;
using System.Collections;

public class SetPlayerPhaseAction : PlayerAction {

	private PlayerPhase phase;

	#region Init
	public void Init( int actionId, Player actionOrigin, PlayerPhase phase){
		base.Init( actionId, actionOrigin, PlayerActionType.SET_PLAYER_PHASE_ACTION);
		this.phase = phase;
	}
	#endregion
	
	protected override void Execute ()
	{		
		actionOrigin.PlayerPhase = phase;
		GameViewController.Instance.UpdateStatusLabel( actionOrigin );
		
		base.Execute ();
	}

	public override void Run ()
	{
		base.Run ();
		
		Execute();
	}
	
	
	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();
		ht["Phase"] = (int) phase;
		return ht;
	}
}
