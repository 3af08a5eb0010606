using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The cards panel: one UI_Card per card of a player, and the exchange of three chosen cards for
/// reinforcements.
/// </summary>
public class CardsViewController : MonoBehaviour {
	public GameObject cardsPanel;
	public Transform cardsContainer;
	public GameObject UICardPrefab;
	public Button exchangeButton;

	// Nation whose card a computer player is using (CPUPlayerController.TryUseSingleCards).
	public Nation nationToAdd;

	private Player player;
	private List<UI_Card> uiCards = new List<UI_Card> ();
	private List<UI_Card> selectedCards = new List<UI_Card> ();

	public static CardsViewController Instance {
		get {
			return FindObjectOfType (typeof(CardsViewController)) as CardsViewController;
		}
	}

	public void ShowCardsForPlayer(Player p){
		player = p;
		foreach (UI_Card uiCard in uiCards) {
			Destroy (uiCard.gameObject);
		}
		uiCards.Clear ();
		selectedCards.Clear ();

		cardsPanel.SetActive (true);
		foreach (Card card in p.Cards) {
			GameObject go = Instantiate (UICardPrefab) as GameObject;
			go.transform.SetParent (cardsContainer);
			go.transform.localScale = new Vector3 (1f, 1f, 1f);
			UI_Card uiCard = go.GetComponent<UI_Card> ();
			uiCard.Init (card);
			uiCards.Add (uiCard);
		}
		UpdateExchangeButton ();
	}

	public void cardSelected(UI_Card uiCard){
		selectedCards.Add (uiCard);
		UpdateExchangeButton ();
	}

	public void cardDeselected(UI_Card uiCard){
		selectedCards.Remove (uiCard);
		UpdateExchangeButton ();
	}

	/// <summary>
	/// Accepts three cards of one type, one of each type, or any three with a joker, as
	/// CPUPlayerController.TryUseMultipleCards judges them. Unless onlyCheck, accepted cards are
	/// exchanged.
	/// </summary>
	public bool checkForExchange(List<Card> cards, bool onlyCheck){
		if (cards.Count != 3) {
			return false;
		}

		CardType t1 = cards [0].CardType;
		CardType t2 = cards [1].CardType;
		CardType t3 = cards [2].CardType;
		bool validGroup = (t1 == t2 && t2 == t3) ||
			t1 == CardType.JOKER || t2 == CardType.JOKER || t3 == CardType.JOKER ||
			(t1 != t2 && t2 != t3 && t1 != t3);

		if (validGroup && !onlyCheck) {
			ExchangeCards (cards);
		}
		return validGroup;
	}

	/// <summary>
	/// The panel's exchange button: trades the three chosen cards.
	/// </summary>
	public void Exchange(){
		if (!CanExchange ()) {
			return;
		}
		List<Card> cards = new List<Card> ();
		foreach (UI_Card uiCard in selectedCards) {
			cards.Add (uiCard.card);
		}
		checkForExchange (cards, false);
	}

	public void Close(){
		cardsPanel.SetActive (false);
	}

	// Only the active local player exchanges, in the reinforcement phase.
	private bool CanExchange(){
		Game game = Game.Instance;
		return player != null && player == game.GetActivePlayer () &&
			GameViewController.Instance.IsPlayerLocal (player) &&
			player.PlayerPhase == PlayerPhase.REINFORCEMENTS;
	}

	private void ExchangeCards(List<Card> cards){
		int troopAmount = 0;
		// The scale of CPUPlayerController.TryUseMultipleCards: 3, 7, 10, then 5 more each time.
		switch (player.exchangesMade) {
		case 0:
			troopAmount = 3;
			break;
		case 1:
			troopAmount = 7;
			break;
		default:
			troopAmount = 10 + (player.exchangesMade - 2) * 5;
			break;
		}

		ReinforceAndDeleteCards rcd = ActionFactory.Instance.CreateReinforceAndDeleteCardsAction (player, troopAmount, cards);
		player.AddActionToQueue (rcd);

		if (GameViewController.Instance.OnlineGame) {
			GameViewController.Instance.SendAction (rcd);
		}

		// At most five cards are held, so no second exchange is left after one.
		GameViewController.Instance.CardExchangeButton.SetActive (false);
		foreach (UI_Card uiCard in selectedCards) {
			uiCards.Remove (uiCard);
			Destroy (uiCard.gameObject);
		}
		selectedCards.Clear ();
		UpdateExchangeButton ();
	}

	private void UpdateExchangeButton(){
		List<Card> cards = new List<Card> ();
		foreach (UI_Card uiCard in selectedCards) {
			cards.Add (uiCard.card);
		}
		exchangeButton.interactable = CanExchange () && checkForExchange (cards, true);
	}
}
