using UnityEngine;
using System.Collections;

/// <summary>
/// Ends the origin player's turn and starts the turn of the next player that has not lost.
/// </summary>
public class EndTurnAction : PlayerAction {

	#region Init
	public void Init( int actionId, Player actionOrigin ){
		base.Init( actionId, actionOrigin, PlayerActionType.END_TURN_ACTION );
	}
	#endregion

	public override void Run ()
	{
		base.Run ();
		Execute();
	}

	protected override void Execute ()
	{
		Game game = actionOrigin.game;
		actionOrigin.EndTurn ();
		game.CheckObjective (actionOrigin);
		// A finished match starts no further turn.
		if (!game.Finished) {
			game.NextTurn ();
		}
		base.Execute ();
	}
}
