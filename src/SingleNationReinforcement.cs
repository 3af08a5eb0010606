/*
 * Spends one card on its own nation: three troops there, the card marked used, one point (also
 * saved to PlayerPrefs offline) and an achievement for a local player.
 */
using UnityEngine;
using System.Collections;

public class SingleNationReinforcement : PlayerAction {

	/// <summary>
	/// Bonus per card; GiveCardAction pays the same amount.
	/// </summary>
	public const int TROOPS = 3;
	private Card card;

	#region Init
	//constructor
	public void Init( int actionId, Player actionOrigin, Card card ){
		Init ( actionId, actionOrigin, PlayerActionType.SINGLE_NATION_REINFORCEMENT_ACTION );
		this.card = card;
	}
	#endregion
	
	public override void Run ()
	{
		base.Run ();
		Execute();
	}
	
	protected override void Execute ()
	{
		Glow.CreateGlowFor( card.Nation, true );
		card.Nation.troops += TROOPS;
		card.Nation.gameObject.GetComponentInChildren<TextMesh>().text = card.Nation.troops.ToString();
		card.AlreadyUsed = true;
		actionOrigin.points ++;
		if(!Data.Instance.online){
			PlayerPrefs.SetInt("Player"+actionOrigin.playerId+"PointsOffline", actionOrigin.points);
		}

		//Achievement
		if(GameViewController.Instance.IsPlayerLocal(actionOrigin)){
			AchievementManager.Instance.setAchievement(13, actionOrigin);
		}
		
		base.Execute();
	}

	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();
		
		ht["CardNationId"] = card.Nation.nationId;
		return ht;
	}
}
