using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The computer opponent every CPU player gets: fills the turn phases that CPUPlayerController
/// leaves to a subclass, with its helpers and the player's aggressiveness.
/// </summary>
public class HardCPUPlayerController : CPUPlayerController {

	// Offensive capacity (scaled by aggressiveness) an attack needs.
	private const float MIN_OFFENSIVE_CAPACITY = 1f;

	/// <summary>
	/// Places all the reinforcements in one action: defence of the owned continent in most danger
	/// first, then the nations facing the continents to conquer. Returns true when it placed any.
	/// </summary>
	protected override bool ThinkAboutReinforcements(){
		// A card exchange queued just before adds its troops only when it runs; they are placed on
		// the next call, so the phase stays until then.
		bool exchangePending = player.ActionQueue.Count > 0;

		int available = player.Reinforcements;
		bool placed = available > 0;
		if(placed){
			Dictionary<Nation, int> troops = new Dictionary<Nation, int>();

			Continent dangerousContinent = GetContinentInMostDangerousSituation(player.GetOwnedContinents());
			if(dangerousContinent != null){
				foreach(Nation nation in dangerousContinent.nations){
					if(nation.Owner == player && nation.HasEnemyConnection()){
						available -= AddTroops(troops, nation, CalculateTroopsNeededToDefend(nation), available);
					}
				}
			}

			foreach(ContinentToConquer ctc in GetContinentsToConquer()){
				foreach(Nation nation in ctc.continent.nations){
					if(nation.Owner == player && nation.HasEnemyConnection()){
						available -= AddTroops(troops, nation, CalculateTroopsNeededToAttack(nation), available);
					}
				}
			}

			// What is left goes to the border nation that attacks best.
			if(available > 0){
				Nation best = null;
				float bestCapacity = -1;
				foreach(Nation nation in player.NationsOwned){
					if(nation.HasEnemyConnection()){
						float capacity = CalculateOffensiveCapacity(nation);
						if(capacity > bestCapacity){
							best = nation;
							bestCapacity = capacity;
						}
					}
				}
				if(best == null){
					best = player.NationsOwned[0];
				}
				AddTroops(troops, best, int.MaxValue, available);
			}

			Queue(ActionFactory.Instance.CreatePlaceTroopAction(player, troops));
		}

		if(exchangePending){
			return placed;
		}

		PlayerPhase nextPhase;
		if(game.RoundNumber < (int)RoundType.FIRST_ATTACK_ROUND){
			nextPhase = PlayerPhase.END_TURN;
		}else if(player.GetOwnedContinents().Count > 0){
			nextPhase = PlayerPhase.CONTINENT_REINFORCEMENTS;
		}else{
			nextPhase = PlayerPhase.ATTACK;
		}
		Queue(ActionFactory.Instance.CreateSetPlayerPhaseAction(player, nextPhase));

		return placed;
	}

	/// <summary>
	/// Adds to the nation what it lacks of the troops it needs, within what is available; returns
	/// the troops added.
	/// </summary>
	private int AddTroops(Dictionary<Nation, int> troops, Nation nation, int needed, int available){
		int added = 0;
		troops.TryGetValue(nation, out added);
		int amount = Mathf.Min(needed - nation.Troops - added, available);
		if(amount <= 0){
			return 0;
		}
		troops[nation] = added + amount;
		return amount;
	}

	/// <summary>
	/// One attack from the owned nation whose offensive capacity, scaled by aggressiveness, is good
	/// enough, at the weakest enemy neighbour it outnumbers; a neighbour in a continent to conquer
	/// goes first. With none, the fortification phase.
	/// </summary>
	protected override void ThinkNextAttack(){
		List<Continent> continentsToConquer = new List<Continent>();
		foreach(ContinentToConquer ctc in GetContinentsToConquer()){
			continentsToConquer.Add(ctc.continent);
		}

		Nation attackingNation = null;
		Nation defendingNation = null;
		float bestScore = 0;
		foreach(Nation nation in player.NationsOwned){
			if(nation.Troops <= 1){
				continue;
			}
			if(CalculateOffensiveCapacity(nation) * player.Agressiveness < MIN_OFFENSIVE_CAPACITY){
				continue;
			}
			foreach(Nation target in nation.connections){
				if(target.Owner == player || target.Troops >= nation.Troops){
					continue;
				}
				float score = (float)nation.Troops / target.Troops;
				if(IsNationInContinents(continentsToConquer, target)){
					score *= 2;
				}
				if(score > bestScore){
					bestScore = score;
					attackingNation = nation;
					defendingNation = target;
				}
			}
		}

		if(attackingNation != null){
			Queue(ActionFactory.Instance.CreateAttackAction(player, attackingNation, defendingNation));
		}else{
			Queue(ActionFactory.Instance.CreateSetPlayerPhaseAction(player, PlayerPhase.FORTIFY));
		}
	}

	/// <summary>
	/// After a conquest: up to two more troops into the conquered nation, as a human may, when it
	/// still faces enemies; then back to attacking.
	/// </summary>
	protected override void ThinkAboutMovingTroops(){
		Nation fromNation = player.LastAttackingNation;
		Nation toNation = player.LastConqueredNation;
		if(fromNation != null && toNation != null && toNation.Owner == player && toNation.HasEnemyConnection()){
			int troops = Mathf.Min(fromNation.Troops - 1, 2);
			if(troops > 0){
				Queue(ActionFactory.Instance.CreateMoveTroopAction(player, fromNation, toNation, troops));
			}
		}
		Queue(ActionFactory.Instance.CreateSetPlayerPhaseAction(player, PlayerPhase.ATTACK));
	}

	/// <summary>
	/// Moves troops from nations without enemy neighbours to the neighbour in most danger, leaving
	/// one behind; only from nations that received none this round, as FortifyTroopTool allows.
	/// Then the end of the turn.
	/// </summary>
	protected override void ThinkAboutFortifications(){
		foreach(Nation nation in player.NationsOwned){
			if(nation.Troops <= 1 || nation.NumberOfTroopsReceivedThisRound > 0 || nation.HasEnemyConnection()){
				continue;
			}
			Nation threatened = null;
			int mostNeeded = 0;
			foreach(Nation connection in nation.connections){
				if(connection.Owner == player && connection.HasEnemyConnection()){
					int needed = CalculateTroopsNeededToDefend(connection) - connection.Troops;
					if(threatened == null || needed > mostNeeded){
						threatened = connection;
						mostNeeded = needed;
					}
				}
			}
			if(threatened != null){
				Queue(ActionFactory.Instance.CreateMoveTroopAction(player, nation, threatened, nation.Troops - 1));
			}
		}
		Queue(ActionFactory.Instance.CreateSetPlayerPhaseAction(player, PlayerPhase.END_TURN));
	}

	// Queues the action and, online, sends it, as the base does.
	private void Queue(PlayerAction action){
		Debug.Log("CPU " + player.playerName + ": " + MiniJsonExtensions.toJson(action.SaveState()));
		player.AddActionToQueue(action);

		if(gameViewController.OnlineGame){
			gameViewController.SendAction(action);
		}
	}
}
