/*
 * Shows the card a player has just received and, when closed, finishes that player's turn.
 * ShowCardForPlayer records whether the card's nation belongs to the player. Close then highlights
 * that nation, queues a reinforcement for each owned, unused card of a local player and queues an
 * end-turn action, sending each action to the server in online games.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class SingleCardViewController : MonoBehaviour {
	public GameObject singleCardPanel;

	public Image icon;
	public Text NationName;
	public Text info;

	public Sprite baloon;
	public Sprite cannon;
	public Sprite ship;
	public Sprite joker;

	public Nation nation;
	public bool armiesGiven;

	public static SingleCardViewController Instance
		{
			get
			{
				return FindObjectOfType(typeof(SingleCardViewController)) as SingleCardViewController;
			}
		}


	public void ShowCardForPlayer(Player p){
		nation = null;
		armiesGiven = false;
		singleCardPanel.SetActive(true);
		// The card shown is the last one in the player's list, so the list must not be empty.
		Card card = p.Cards[p.Cards.Count - 1];
		switch (card.CardType){
		case CardType.BALOON:
			icon.sprite = baloon;
			break;
		case CardType.CANNON:
			icon.sprite = cannon;
			break;
		case CardType.SHIP:
			icon.sprite = ship;
			break;
		case CardType.JOKER:
			icon.sprite = joker;
			break;
		}


		NationName.text = Localization.Instance.Localize(card.Nation.localizationKey).ToUpper();

		// Only a card whose nation the player owns gives troops; the other message still shows the
		// same troop count.
		if (card.Nation.Owner == p) {
			info.text = string.Format(Localization.Instance.Localize("TroopsWillBeAddedToNation"), SingleNationReinforcement.TROOPS, Localization.Instance.Localize(card.Nation.localizationKey));
			nation = card.Nation;
			armiesGiven = true;

		} else {
			info.text = string.Format(Localization.Instance.Localize("YouDontHaveThisNation"), SingleNationReinforcement.TROOPS);

		}


	}

	public void Close(){
		StartCoroutine(checkExchangeAndEndTurn());
	}

	private IEnumerator checkExchangeAndEndTurn(){
		if (armiesGiven) {
			Glow.CreateGlowFor(nation,true);
		}
		singleCardPanel.SetActive(false);

		Player p = Game.Instance.GetActivePlayer();
		bool hasMadeReinforcement = false;
		if (GameViewController.Instance.IsPlayerLocal(p)) {
			foreach (Card c in p.Cards) {
				if (c.Nation.Owner == p && !c.AlreadyUsed) {
					hasMadeReinforcement = true;
					SingleNationReinforcement reinforcementAction = ActionFactory.Instance.CreateSingleNationReinforcementAction(p, c);
					p.AddActionToQueue(reinforcementAction);
					
					if (GameViewController.Instance.OnlineGame) {
						GameViewController.Instance.SendAction(reinforcementAction);
					}
				}
			}


		}

		// The one-second pause happens only when a reinforcement was queued, and it runs before
		// the end-turn action is queued.
		if (hasMadeReinforcement) {
			yield return new WaitForSeconds(1);
		}

		EndTurnAction action = ActionFactory.Instance.CreateEndTurnAction(p);
		p.AddActionToQueue(action);

		if (GameViewController.Instance.OnlineGame) {
			GameViewController.Instance.SendAction(action);
		}
	}
}
