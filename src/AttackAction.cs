/*
 * Applies one attack whose dice and losses were settled beforehand. Run shows both dice sets, then
 * Execute takes the losses off both nations and adds them to both players' match stats. When the
 * defending nation is emptied, it passes to the attacker, the defender may be knocked out, and the
 * attacker's objective is checked. The player tool is refreshed last, before the base Execute.
 * SaveState stores the same inputs, with nations by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One attack with a known outcome: both sides' dice (highest first) and the troops each side
/// loses. A defending nation left without troops is conquered and one troop moves in.
/// </summary>
public class AttackAction : PlayerAction {

	private Nation attackingNation;
	private Nation defendingNation;
	private int attackingLosses;
	private int defendingLosses;
	private List<int> attackingDice;
	private List<int> defendingDice;
	private bool conqueredNation;

	public Nation AttackingNation { get { return attackingNation; } }

	public Nation DefendingNation { get { return defendingNation; } }

	public bool ConqueredNation { get { return conqueredNation; } }

	#region Init
	public void Init( int actionId, Player actionOrigin, Nation attackingNation, Nation defendingNation,
	                  int attackingLosses, int defendingLosses, List<int> attackingDice, List<int> defendingDice ){
		base.Init( actionId, actionOrigin, PlayerActionType.ATTACK_ACTION );
		this.attackingNation = attackingNation;
		this.defendingNation = defendingNation;
		this.attackingLosses = attackingLosses;
		this.defendingLosses = defendingLosses;
		this.attackingDice = attackingDice;
		this.defendingDice = defendingDice;
	}
	#endregion

	public override void Run ()
	{
		base.Run ();
		GameViewController.Instance.diceDeckViewController.Show (attackingDice, defendingDice);
		Execute ();
	}

	protected override void Execute ()
	{
		Player attacker = actionOrigin;
		// Read before a conquest changes Owner, so the loss and defeat updates below still go to
		// the former owner.
		Player defender = defendingNation.Owner;

		// Losses are taken off exactly as given, with no check; for example, 5 attacking troops
		// against 2, with losses 0 and 2, leave 5 and 0, which is a conquest.
		attackingNation.Troops -= attackingLosses;
		defendingNation.Troops -= defendingLosses;

		attacker.NumberOfTroopsLostInGame += attackingLosses;
		attacker.NumberOfTroopsKilledInGame += defendingLosses;
		defender.NumberOfTroopsLostInGame += defendingLosses;
		defender.NumberOfTroopsKilledInGame += attackingLosses;

		attacker.LastAttackingNation = attackingNation;
		if (!defender.attackedByInTurn.Contains (attacker)) {
			defender.attackedByInTurn.Add (attacker);
		}

		// The test is <= 0 rather than == 0, so losses larger than the troops left still conquer
		// the nation.
		if (defendingNation.Troops <= 0) {
			conqueredNation = true;

			defender.NationsOwned.Remove (defendingNation);
			attacker.NationsOwned.Add (defendingNation);
			defendingNation.Owner = attacker;
			// One troop moves in: in the example above, the attacking nation drops from 5 to 4 and
			// the conquered one is set to 1.
			attackingNation.Troops -= 1;
			defendingNation.Troops = 1;

			attacker.NumberOfConqueredNationsInTurn ++;
			attacker.NumberOfConqueredNationsInGame ++;
			defender.NumberOfNationsLostInGame ++;
			attacker.conqueredNationsInTurn.Add (defendingNation);
			attacker.LastConqueredNation = defendingNation;

			GameViewController.Instance.createExplosionForNation (defendingNation);

			if (defender.NationsOwned.Count == 0) {
				defender.killer = attacker;
				defender.SetPlayerLost (LostReason.LOST_REASON_KILLED, false);
			}

			attacker.game.CheckObjective (attacker);
		}

		// playerTool may be null, in which case the interface refresh is skipped.
		if (GameViewController.Instance.playerTool != null) {
			GameViewController.Instance.playerTool.UpdateUserInterface ();
		}

		base.Execute ();
	}

	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();
		ht["AttackingNationId"] = attackingNation.nationId;
		ht["DefendingNationId"] = defendingNation.nationId;
		ht["AttackingLosses"] = attackingLosses;
		ht["DefendingLosses"] = defendingLosses;
		ht["AttackingDice"] = new ArrayList (attackingDice);
		ht["DefendingDice"] = new ArrayList (defendingDice);
		return ht;
	}
}
