/*
 * Hands a drawn card to a player and installs the deck and draw index captured when the action was
 * made, so running it puts the game's deck in that state; a card for a nation the player already
 * holds pays its bonus at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiveCardAction : PlayerAction {

	private Card card;
	private int deckIndex;
	private List<Card> deck;

#region Init
	//constructor
	public void Init( int actionId, Player actionOrigin, Card card, int deckIndex, List<Card> deck ){
		Init ( actionId, actionOrigin, PlayerActionType.GIVE_CARD_ACTION );
		this.card = card;
		this.deckIndex = deckIndex;
		this.deck = deck;
	}
	#endregion

	public override void Run ()
	{
		base.Run ();

		Execute();
	}
	
	protected override void Execute ()
	{
		actionOrigin.Cards.Add(card);
		actionOrigin.PickedCard = true;
		card.HeldByPlayer = true;
		
		actionOrigin.game.cardsList = deck;
		actionOrigin.game.currentCardIndex = deckIndex;
		actionOrigin.game.PrintCards();
		
		//bonus points for having the target nation from a card
		if(card.Nation.Owner == actionOrigin)
		{
			// Pays the same TROOPS bonus as SingleNationReinforcement and marks the card used so
			// it is not spent again.
			Glow.CreateGlowFor(card.Nation, true);
			card.Nation.troops += SingleNationReinforcement.TROOPS;
			card.Nation.gameObject.GetComponentInChildren<TextMesh>().text = card.Nation.troops.ToString();
			card.AlreadyUsed = true;

			//Achievement
			if(GameViewController.Instance.IsPlayerLocal(actionOrigin)){
				AchievementManager.Instance.setAchievement(13, actionOrigin);
			}
		}
		
		base.Execute();
	}

	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();
		ht["CardNationId"] = card.Nation.nationId;
		// Saves the index and deck captured when the action was created, which Execute installs.
		ht["DeckIndex"] = deckIndex;
		
		// The deck is stored as nation ids in deck order, one per card.
		int[] deckNationIds = new int[deck.Count];
		for(int i = 0; i < deck.Count; i++)
		{
			deckNationIds[i] = deck[i].Nation.nationId;
		}
		ht["CardNationIds"] = deckNationIds;
		
		return ht;
	}
}
