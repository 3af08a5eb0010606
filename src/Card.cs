/*
 * Holds one card's nation, type and held/used flags, and copies them to and from a Hashtable under
 * the keys nationId, cardType, heldByPlayer and alreadyUsed.
 */
using UnityEngine;
using System.Collections;

public class Card {
	public Game game;
	private Nation nation;
	private CardType cardType;
	private bool heldByPlayer;
	private bool alreadyUsed;
	
	public Nation Nation {
		get {
			return this.nation;
		}
		set {
			nation = value;
		}
	}
	
	public CardType CardType {
		get {
			return this.cardType;
		}
		set {
			cardType = value;
		}
	}
	
	public bool HeldByPlayer {
		get {
			return this.heldByPlayer;
		}
		set {
			heldByPlayer = value;
		}
	}
	
	public bool AlreadyUsed {
		get {
			return this.alreadyUsed;
		}
		set {
			alreadyUsed = value;
		}
	}
	
	/// <summary>
	/// Reads back what SaveState writes, parsing each value from its string form; the nation is
	/// looked up on game.map, so game must be set first.
	/// </summary>
	public void UpdateState( Hashtable cardHt){
		nation = game.map.GetNationWithId( int.Parse(cardHt["nationId"].ToString()));
		cardType = (CardType) int.Parse(cardHt["cardType"].ToString());
		heldByPlayer = bool.Parse(cardHt["heldByPlayer"].ToString());
		alreadyUsed = bool.Parse(cardHt["alreadyUsed"].ToString());
	}
	public void SaveState( Hashtable cardHt){
		cardHt["nationId"] = nation.nationId;
		cardHt["cardType"] = (int) cardType;
		cardHt["heldByPlayer"] = heldByPlayer;
		cardHt["alreadyUsed"] = alreadyUsed;
	}
}
