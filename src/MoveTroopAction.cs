/*
 * Moves a number of troops from one nation to another, plays its sound when run, and refreshes
 * both nations' labels and the local player tool.
 */
using UnityEngine;
using System.Collections;

public class MoveTroopAction : PlayerAction {
    public AudioClip audioClip;

	private Nation fromNation;
	private Nation toNation;
	private int troops;
	
#region Init
	//constructor
	public void Init( int actionId, Player actionOrigin, Nation fromNation, Nation toNation, int troops ){
		Init ( actionId, actionOrigin, PlayerActionType.MOVE_TROOPS_ACTION );
		this.fromNation = fromNation;
		this.toNation = toNation;
		this.troops = troops;
	}
	#endregion
	
	protected override void Execute ()
	{
		base.Execute ();

		toNation.Troops += troops;
		fromNation.Troops -= troops;
		
		// Only moves made while fortifying add to the receiving nation's per-round total.
		if(actionOrigin.PlayerPhase == PlayerPhase.FORTIFY){
			toNation.NumberOfTroopsReceivedThisRound += troops;
		}
		
		UpdateNationTroops();
	}

	public override void Run ()
	{
		base.Run ();
        NGUITools.PlaySound(audioClip);
		
		Execute();
	}
	
	/// <summary>
	/// Refreshes the player tool only when one exists, then rewrites both nations' troop labels.
	/// </summary>
	public void UpdateNationTroops(){
		if( GameViewController.Instance.playerTool != null ){
			GameViewController.Instance.playerTool.UpdateUserInterface();
		}
        fromNation.gameObject.GetComponentInChildren<TextMesh>().text = fromNation.troops.ToString();
        toNation.gameObject.GetComponentInChildren<TextMesh>().text = toNation.troops.ToString();
	}

	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();
		ht["FromNationId"] = fromNation.nationId;
		ht["ToNationId"] = toNation.nationId;
		ht["Troops"] = troops;
		return ht;
	}
}
