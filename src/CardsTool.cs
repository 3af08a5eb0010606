/*
 * When enabled, either ends the active player's turn or shows a card. If the active player has not
 * received a card this turn and is local, each unused card whose nation the player still owns
 * yields a single-nation reinforcement, which is queued and also sent in online games. After a
 * one-second pause, an end-turn action follows. If the player has already received a card, the
 * card view opens instead.
 */
using System.Collections;
using UnityEngine;

public class CardsTool : LocalPlayerTool {

	public void OnEnable () {
        base.OnEnable();
        // A coroutine is used so the one-second wait doesn't block the frame.
        StartCoroutine (checkExchangeAndShowCard ());
	}

	IEnumerator checkExchangeAndShowCard(){
		Player p = Game.Instance.GetActivePlayer ();
		if (!p.hasReceivedCardThisTurn) {
			bool hasMadeReinforcement = false;
			if(gameViewController.IsPlayerLocal(p)){
				foreach (Card cardToReinforce in p.Cards) {
					// For example, three cards of which two name unused nations the player owns
					// yield two reinforcement actions.
					if (cardToReinforce.Nation.Owner == p && !cardToReinforce.AlreadyUsed) {					
						hasMadeReinforcement = true;
						SingleNationReinforcement reinforcementAction = ActionFactory.Instance.CreateSingleNationReinforcementAction(p,cardToReinforce);
						p.AddActionToQueue(reinforcementAction);
						if (gameViewController.OnlineGame) {
							gameViewController.SendAction(reinforcementAction);
						}						
					}
				}
			}
			
			if(hasMadeReinforcement){
				// The pause happens only after reinforcements, so they play out before the turn
				// ends. With none, the end turn is queued in the same frame.
				yield return new WaitForSeconds (1f);
			}
			
			EndTurnAction action = ActionFactory.Instance.CreateEndTurnAction(p);
			p.AddActionToQueue(action);
			if (gameViewController.OnlineGame){
				gameViewController.SendAction (action);
			}
		} else {
			// The card view opens for localPlayer rather than for the active player p.
			SingleCardViewController.Instance.ShowCardForPlayer(localPlayer);
		}
	}

	public override void UpdateUserInterface ()
	{
		// Hides the reinforcement panel, the attack panel and the status button during this step.
		gameViewController.incorporacion.SetActive (false);
		gameViewController.ataque.SetActive (false);
		gameViewController.StatusButton.gameObject.SetActive (false);
	}
	
}
