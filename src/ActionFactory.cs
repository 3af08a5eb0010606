/*
 * Creates each player action as a component on a new GameObject named after the action type. Each
 * action takes the next id from lastActionId before the caller's arguments reach its Init. The
 * attack path rolls dice and counts losses, then passes the outcome to
 * CreateAttackActionWithOutcome, which is public so an outcome can also be supplied directly. One
 * shared instance, created on first use, holds the counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes every player action, each on a GameObject of its own, numbered by lastActionId. Two
/// clients that apply the same actions keep the same count; Game sets it for each match.
/// </summary>
public class ActionFactory {

	private static ActionFactory instance;
	public static ActionFactory Instance {
		get {
			if (instance == null) {
				instance = new ActionFactory ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Each Create method post-increments it: with the counter at 7, the new action gets id 7 and
	/// the counter becomes 8.
	/// </summary>
	public int lastActionId;

	T NewAction<T> () where T : PlayerAction {
		// Nothing here destroys the GameObject; it stays in the scene after the action is
		// returned.
		GameObject actionObject = new GameObject (typeof(T).Name);
		return actionObject.AddComponent<T> ();
	}

	public PlaceTroopAction CreatePlaceTroopAction (Player player, Dictionary<Nation, int> troops) {
		PlaceTroopAction action = NewAction<PlaceTroopAction> ();
		action.Init (lastActionId++, player, troops);
		return action;
	}

	public SetPlayerPhaseAction CreateSetPlayerPhaseAction (Player player, PlayerPhase phase) {
		SetPlayerPhaseAction action = NewAction<SetPlayerPhaseAction> ();
		action.Init (lastActionId++, player, phase);
		return action;
	}

	public EndTurnAction CreateEndTurnAction (Player player) {
		EndTurnAction action = NewAction<EndTurnAction> ();
		action.Init (lastActionId++, player);
		return action;
	}

	/// <summary>
	/// Rolls the dice: the attacker one per troop beyond the first, the defender one per troop,
	/// at most 3 each. Sorted highest first and compared in pairs; a tie goes to the defender.
	/// </summary>
	public AttackAction CreateAttackAction (Player player, Nation attackingNation, Nation defendingNation) {
		// With an attacker of 4 troops and a defender of 2, the attacker gets 3 dice and the
		// defender 2. With 6, 3, 2 against 5, 3, the defender loses one and the tie costs the
		// attacker one. An attacker with one troop rolls no dice.
		List<int> attackingDice = RollDice (Mathf.Min (attackingNation.Troops - 1, 3));
		List<int> defendingDice = RollDice (Mathf.Min (defendingNation.Troops, 3));

		int attackingLosses = 0;
		int defendingLosses = 0;
		// Only as many pairs as the smaller hand are compared, so the third attacking die above is
		// ignored.
		for (int i = 0; i < attackingDice.Count && i < defendingDice.Count; i++) {
			if (attackingDice[i] > defendingDice[i]) {
				defendingLosses ++;
			} else {
				attackingLosses ++;
			}
		}

		return CreateAttackActionWithOutcome (player, attackingNation, defendingNation,
		                                      attackingLosses, defendingLosses, attackingDice, defendingDice);
	}

	public AttackAction CreateAttackActionWithOutcome (Player player, Nation attackingNation, Nation defendingNation,
	                                                   int attackingLosses, int defendingLosses,
	                                                   List<int> attackingDice, List<int> defendingDice) {
		AttackAction action = NewAction<AttackAction> ();
		action.Init (lastActionId++, player, attackingNation, defendingNation,
		             attackingLosses, defendingLosses, attackingDice, defendingDice);
		return action;
	}

	public MoveTroopAction CreateMoveTroopAction (Player player, Nation fromNation, Nation toNation, int troops) {
		MoveTroopAction action = NewAction<MoveTroopAction> ();
		action.Init (lastActionId++, player, fromNation, toNation, troops);
		return action;
	}

	public GiveCardAction CreateGiveCardAction (Player player, Card card, int deckIndex, List<Card> deck) {
		GiveCardAction action = NewAction<GiveCardAction> ();
		action.Init (lastActionId++, player, card, deckIndex, deck);
		return action;
	}

	public ReinforceAndDeleteCards CreateReinforceAndDeleteCardsAction (Player player, int troopAmount, List<Card> cards) {
		ReinforceAndDeleteCards action = NewAction<ReinforceAndDeleteCards> ();
		action.Init (lastActionId++, player, troopAmount, cards);
		return action;
	}

	public SingleNationReinforcement CreateSingleNationReinforcementAction (Player player, Card card) {
		SingleNationReinforcement action = NewAction<SingleNationReinforcement> ();
		action.Init (lastActionId++, player, card);
		return action;
	}

	List<int> RollDice (int count) {
		List<int> dice = new List<int> ();
		for (int i = 0; i < count; i++) {
			// Each draw is folded with % 6 + 1, so a draw of 13 gives 2.
			dice.Add (Arc4RandomNumberGenerator.CryptographicallyRandomNumber () % 6 + 1);
		}
		// Sorted highest first, so the pairing compares highest with highest.
		dice.Sort ((a, b) => b.CompareTo (a));
		return dice;
	}
}
