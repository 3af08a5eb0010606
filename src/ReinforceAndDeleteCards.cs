/*
 * Trades a set of cards for reinforcements: it counts the exchange, awards achievements for the
 * set, adds the troops to the player's pool, removes the cards from the hand and gives one point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReinforceAndDeleteCards : PlayerAction {
	
	private List<Card> cards;
	private int troops;

#region Init
	//constructor
	public void Init( int actionId, Player actionOrigin, int troopAmount, List<Card> cards ){
		Init ( actionId, actionOrigin, PlayerActionType.REINFORCE_AND_DELETE_CARDS_ACTION );
		this.troops = troopAmount;
		this.cards = cards;
	}
	#endregion
	
	public override void Run ()
	{
		base.Run ();
		
		Execute();
	}
	
	protected override void Execute (){
		// Offline, the exchange count and the points are also written to PlayerPrefs under
		// per-player keys.
		actionOrigin.exchangesMade ++;
		if(!Data.Instance.online){
			PlayerPrefs.SetInt("Player"+actionOrigin.playerId+"ExchangesMadeOffline", actionOrigin.exchangesMade);
		}
        #region achievement stuff
        if (GameViewController.Instance.IsPlayerLocal(actionOrigin)) {
			AchievementManager a = AchievementManager.Instance;
            // Reads the first three cards, so the list needs at least three. A joker anywhere is
            // checked first; otherwise differing first two cards count as a mixed set, and a
            // matching set is told apart by the first card's type.
            if (cards[0].CardType == CardType.JOKER || cards[1].CardType == CardType.JOKER || cards[2].CardType == CardType.JOKER) {
            	a.setAchievement(11, actionOrigin);
    		}
    		else if (cards[0].CardType != cards[1].CardType) {
    			a.setAchievement(10, actionOrigin);
    		}
            else if (cards[0].CardType == CardType.BALOON) {
                a.setAchievement(9, actionOrigin);
            }
            else if (cards[0].CardType == CardType.CANNON) {
                a.setAchievement(8, actionOrigin);
            }
            else {
                a.setAchievement(7, actionOrigin);
            }
            
            // Fires only when this exchange is the player's third.
            if(actionOrigin.exchangesMade == 3) {
        		a.setAchievement(12, actionOrigin);
            }
		}
        #endregion
		
		actionOrigin.Reinforcements += troops;
        
        // Cards leave the hand and lose their held flag.
        foreach (Card card in cards){
			card.HeldByPlayer = false;
			actionOrigin.Cards.Remove(card);
		}
		
		//bonus points for making an exchange
		actionOrigin.points++;
		if(!Data.Instance.online){
			PlayerPrefs.SetInt("Player"+actionOrigin.playerId+"PointsOffline", actionOrigin.points);
		}
		
		base.Execute();	
		// Refreshes the local tool only while a human is the active player.
		if(Game.Instance.GetActivePlayer().playerType == PlayerType.HUMAN_PLAYER_TYPE){
			LocalPlayerTool tool = GameViewController.Instance.playerTool;
			if(tool != null){
				tool.UpdateUserInterface();
			}
		}
	}

	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();
		
		int[] nationIds = new int[cards.Count];
		for(int i = 0; i < cards.Count; i++){
			nationIds[i] = cards[i].Nation.nationId;
		}
		
		ht["CardNationIds"] = nationIds;
		ht["Troops"] = troops;
		return ht;
	}
}
