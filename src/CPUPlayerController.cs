/*
 * Drives a computer-controlled player: each frame, once the delay has run out and the player's
 * action queue is empty, it reads the player's current phase and queues the next actions (card
 * exchanges, reinforcements, attacks, troop moves, fortifying, card pickup and end of turn). Every
 * action this class queues is also sent through the game view controller when the game is online.
 * The Player setter subscribes to the player's turn-start and action-executed events, which reset
 * the delay and force troop moving after a conquest. Attack, move, fortify and reinforcement
 * choices are left to subclasses, which the protected scoring helpers serve.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPUPlayerController : MonoBehaviour {
	protected Player player;
	public Game game;
	public GameViewController gameViewController;
	/// <summary>
	/// Seconds left before the next decision; the event handlers set it and Update counts it down.
	/// </summary>
	protected float waitTime;
	
	/// <summary>
	/// Assigning a player subscribes the two handlers to its events; OnDestroy removes them again.
	/// </summary>
	public Player Player{
		set{
			player = value;
			player.OnPlayerDidStartTurnEvent += HandlePlayerOnPlayerDidStartTurnEvent;
			player.OnActionDidExecuteEvent += HandlePlayerOnActionDidExecuteEvent;
		}
	}
	
	private void OnDestroy(){
		player.OnPlayerDidStartTurnEvent -= HandlePlayerOnPlayerDidStartTurnEvent;
		player.OnActionDidExecuteEvent -= HandlePlayerOnActionDidExecuteEvent;
	}
	
	/// <summary>
	/// Gives a one-second pause at the start of each of this player's turns before the first
	/// decision.
	/// </summary>
	private void HandlePlayerOnPlayerDidStartTurnEvent (Player player)
	{
		if(!enabled){
			return;	
		}
		waitTime = 1f;
	}

	/// <summary>
	/// After an attack that conquers a nation, queues the switch to troop moving; after any phase
	/// change, sets the pause to 0.3 s for troop moving and 0.9 s for every other phase.
	/// </summary>
	private void HandlePlayerOnActionDidExecuteEvent (PlayerAction action)
	{
		if(!enabled){
			return;	
		}
		if(action.ActionType == PlayerActionType.ATTACK_ACTION){
			AttackAction aa = action as AttackAction;
			if(aa.ConqueredNation){
				SetPlayerPhaseAction spfa = ActionFactory.Instance.CreateSetPlayerPhaseAction(player, PlayerPhase.MOVING_TROOPS);
				player.AddActionToQueue(spfa);
				
				if(gameViewController.OnlineGame){
					gameViewController.SendAction(spfa);
				}
				
			}
		}else if(action.ActionType == PlayerActionType.SET_PLAYER_PHASE_ACTION){
			if(player.PlayerPhase == PlayerPhase.MOVING_TROOPS){
				waitTime = 0.3f;
			}else{
				waitTime = 0.9f;
			}
		}
	}
	
	private void Update()
	{
		// Only the active player's controller acts, and nothing happens once the game is finished.
		if(game.GetActivePlayer() != player){
			return;
		}
		
		if(game.Finished){
			return;
		}
		
		waitTime -= Time.deltaTime;
		
		if(waitTime > 0){
			return;
		}
		
		// Clamping at zero lets later frames act at once until an event sets a new delay.
		if(waitTime < 0){
			waitTime = 0;
		}
		
		// Waits until earlier queued actions are gone, so a phase's actions are not queued a
		// second time on the next frame.
		if(player.ActionQueue.Count == 0){
			switch(player.PlayerPhase){
				case PlayerPhase.REINFORCEMENTS:
					gameViewController.playersBanner.UpdateStatus(Localization.Instance.Localize("INCORPORANDO"));
					// At most one set of three cards is exchanged before reinforcements are
					// chosen.
					TryUseMultipleCards();

					ThinkAboutReinforcements();
					break;
				case PlayerPhase.CONTINENT_REINFORCEMENTS:
					ThinkAboutContinentalReinforcements();
					break;
				case PlayerPhase.ATTACK:
					gameViewController.playersBanner.UpdateStatus(Localization.Instance.Localize("AttackingTitle"));
					ThinkNextAttack();
					break;
				case PlayerPhase.MOVING_TROOPS:
					ThinkAboutMovingTroops();
					break;
				case PlayerPhase.FORTIFY:
					gameViewController.playersBanner.UpdateStatus(Localization.Instance.Localize("REAGRUPANDO"));
					ThinkAboutFortifications();
					break;
				case PlayerPhase.END_TURN:
					// Cards whose nation the player owns are spent before the end of turn.
					TryUseSingleCards();
					
					// && binds tighter than ||: a card comes with two or more conquests, or with
					// exactly one while fewer than three exchanges have been made; e.g. one
					// conquest after three exchanges gives no card.
					if(player.NumberOfConqueredNationsInTurn >= 2 ||
						player.NumberOfConqueredNationsInTurn == 1 && player.exchangesMade < 3){
						
						// The deck and draw index are captured in the action, and running it
						// installs that deck state in the game.
						Card pickCard = game.PickCard();				
						GiveCardAction gca = ActionFactory.Instance.CreateGiveCardAction(player, pickCard, game.currentCardIndex, game.cardsList);						
						player.AddActionToQueue(gca);
						
						if(gameViewController.OnlineGame){
							gameViewController.SendAction(gca);
						}
					}
					
					// Queued whether or not a card was given.
					EndTurnAction eta = ActionFactory.Instance.CreateEndTurnAction(player);
					player.AddActionToQueue(eta);
					
					if(gameViewController.OnlineGame){
						gameViewController.SendAction(eta);
					}	
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Queues a three-troop reinforcement for each unused card whose nation the player currently
	/// owns; nationToAdd on the cards view is overwritten for each such card, so it ends on the
	/// last one.
	/// </summary>
	public void TryUseSingleCards(){
		foreach(Card card in player.Cards){
			if(!card.AlreadyUsed){
				if(player.NationsOwned.Contains( card.Nation ) ){
					CardsViewController.Instance.nationToAdd = card.Nation;
					SingleNationReinforcement snr = ActionFactory.Instance.CreateSingleNationReinforcementAction( player, card );
					player.AddActionToQueue( snr );
					
					if(gameViewController.OnlineGame){
						gameViewController.SendAction(snr);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Searches ordered triples of distinct cards (compared by reference) and keeps the first
	/// accepted: all three types equal, any of them a joker, or all three types different. The
	/// troop reward grows with exchanges already made: 3, then 7, then 10 plus 5 per exchange past
	/// the second.
	/// </summary>
	public void TryUseMultipleCards(){
		
		List<Card> cardsToUse = new List<Card>();
		
		if(player.Cards.Count >= 3){
			
			foreach(Card card1 in player.Cards){
				foreach(Card card2 in player.Cards){
					foreach(Card card3 in player.Cards){
						if(card1 != card2 && card2 != card3 && card1 != card3){
							bool validGroup = false;
							
							if(card1.CardType == card2.CardType && card2.CardType == card3.CardType){
								//Three of the same kind
								validGroup = true;
							}else if(card3.CardType == CardType.JOKER){
								//Two of the same + a joker
								validGroup = true;
							}else if(card1.CardType == CardType.JOKER){
								//Two of the same + a joker
								validGroup = true;
							}else if(card2.CardType == CardType.JOKER){
								//Two of the same + a joker
								validGroup = true;
							}else if(card2.CardType == CardType.JOKER && card1.CardType == CardType.JOKER){
								//2 jokers + one card
								validGroup = true;	
							}else if(card2.CardType == CardType.JOKER && card3.CardType == CardType.JOKER){
								//2 jokers + one card
								validGroup = true;	
							}else if(card1.CardType == CardType.JOKER && card3.CardType == CardType.JOKER){
								//2 jokers + one card
								validGroup = true;	
							}else if(card1.CardType != card2.CardType && card2.CardType != card3.CardType && card1.CardType != card3.CardType){
								//One of each
								validGroup = true;
							}
							
							if(validGroup){
								cardsToUse.Add(card1);
								cardsToUse.Add(card2);
								cardsToUse.Add(card3);
							}
						}
						// These breaks leave all three loops once a group is found, so cardsToUse
						// holds exactly three cards or none.
						if(cardsToUse.Count != 0){
							break;
						}
					}
					if(cardsToUse.Count != 0){
						break;
					}
				}
				if(cardsToUse.Count != 0){
					break;
				}
			}	
		}
		
		if(cardsToUse.Count != 0){
			int troopAmount = 0;
			switch(player.exchangesMade){
			case 0:
				troopAmount = 3;
				break;
			case 1:
				troopAmount = 7;
				break;
			default:
				// E.g. four exchanges already made gives 10 + 2 × 5 = 20 troops.
				troopAmount = 10 + (player.exchangesMade - 2) * 5;
				break;
			}

			ReinforceAndDeleteCards rcd = ActionFactory.Instance.CreateReinforceAndDeleteCardsAction(player, troopAmount, cardsToUse);
			player.AddActionToQueue(rcd);
			
			if(gameViewController.OnlineGame){
				gameViewController.SendAction(rcd);
			}
		}
	}
	
	/// <summary>
	/// Spends each owned continent's bonus (its value) one troop at a time, cycling through its
	/// nations in list order and skipping those without an intercontinental connection, then queues
	/// all placements as one action followed by the switch to the attack phase. E.g. value 3 over A
	/// (linked), B (not linked), C (linked) gives A 2 and C 1.
	/// </summary>
	private void ThinkAboutContinentalReinforcements(){
		Dictionary<Nation, int> troops = new Dictionary<Nation, int>();
		List<Continent> playerContinents = player.GetOwnedContinents();
		foreach(Continent continent in playerContinents){
            int continentBonus = continent.value;
			int x = 0;
            while (continentBonus > 0) {
                Nation nation = continent.nations[x];
                if (nation.HasIntercontinentalConnection())
                {
                    if (troops.ContainsKey(nation))
                    {
                        troops[nation]++;
                    }
                    else
                    {
                        troops[nation] = 1;
                    }
                    continentBonus--;
                }
                // The index restarts at 0 for each continent; the modulo wraps it back to the
                // first nation.
                x = (x + 1) % continent.nations.Count;
			}
		}
		PlaceTroopAction pta = ActionFactory.Instance.CreatePlaceTroopAction( player, troops);
		player.AddActionToQueue(pta);
		
		if(gameViewController.OnlineGame){
			gameViewController.SendAction(pta);
		}
		
		
		SetPlayerPhaseAction spfa = ActionFactory.Instance.CreateSetPlayerPhaseAction(player, PlayerPhase.ATTACK);
		player.AddActionToQueue(spfa);
		
		if(gameViewController.OnlineGame){
			gameViewController.SendAction(spfa);
		}

	}
	
	/// <summary>
	/// The base decision methods throw, so a subclass has to override each one before its phase
	/// comes up.
	/// </summary>
	protected virtual void ThinkNextAttack(){
		throw new UnityException("ThinkNextAttack needs implementation");
	}
	
	protected virtual void ThinkAboutMovingTroops(){
		throw new UnityException("ThinkAboutMovingTroops needs implementation");
	}
	
	protected virtual void ThinkAboutFortifications(){
		throw new UnityException("ThinkAboutFortifications needs implementation");
	}
	
	/// <summary>
	/// Sums, over neighbours owned by another player, each one's troops minus the one that must
	/// stay behind; unowned neighbours add nothing and the result is never negative. E.g. enemy
	/// neighbours with 4 and 2 troops give 3 + 1 = 4.
	/// </summary>
	protected int CalculateTroopsNeededToDefend( Nation nation ){
		if(nation == null){
			return 0;
		}
				
		int potentialTroops = 0;
		foreach(Nation n in nation.connections){
			if(n.Owner != null && n.Owner != player){
				potentialTroops += n.Troops - 1;
			}
		}	
		return Mathf.Max(potentialTroops, 0);
	}
	
	/// <summary>
	/// Divides the troops this nation can send (all but one) by what non-own neighbours could send
	/// back, then scales by min(3, spare / 3), which shrinks small armies. E.g. 7 troops (6 spare)
	/// beside neighbours with 4 and 1: 6 / 3 = 2, times min(3, 2) gives 4. With one troop or fewer
	/// the result is 0.
	/// </summary>
	protected float CalculateOffensiveCapacity( Nation nation ){
		int availableTroops = nation.Troops - 1;
		float offensiveCapacity = 0f;
		if(availableTroops > 0){
			int totalAttackingTroops = 0;
			int totalDefendingTroops = 0;
			foreach(Nation n in nation.connections){
				if(n.Owner == player){
					continue;
				}
				int nationTroops = n.Troops;
				if(nationTroops > 1){
					totalAttackingTroops += (nationTroops) - 1;
				}
				totalDefendingTroops += nationTroops;
			}
			// With no neighbour able to counterattack, the raw spare count is used, which also
			// avoids dividing by zero.
			if(totalDefendingTroops == 0 || totalAttackingTroops == 0){
				offensiveCapacity = availableTroops;
			}else{
				offensiveCapacity = (float) availableTroops  / (float) totalAttackingTroops;				
			}
		}
		
		//Limit offensive Capacity
		
		offensiveCapacity *= Mathf.Min(3f, availableTroops / 3f );
				
		return offensiveCapacity;
	}
	
	protected virtual bool ThinkAboutReinforcements(){
		throw new UnityException("ThinkAboutReinforcements needs implementation");
	}
	
	/// <summary>
	/// Scores each continent by adding each owned nation's defence need once per intercontinental
	/// link it has, and returns the top scorer; a score must beat zero, so the result is null when
	/// none does, and ties keep the earlier continent.
	/// </summary>
	protected Continent GetContinentInMostDangerousSituation( List<Continent> continentsOwned){
		Continent mostDangerousContinent = null;
		int mostDangerousValue = 0;
		
		foreach(Continent continent in continentsOwned){
		
			int continentValue = 0;
			foreach(Nation nation in continent.nations){
				if(nation.Owner == player){
					foreach(Nation connectedNation in nation.connections){
						if(Nation.IsConnectionIntercontinental(nation, connectedNation)){
							continentValue += CalculateTroopsNeededToDefend(nation);
						}
					}
				}
			}
			
			if(continentValue > mostDangerousValue){
				mostDangerousContinent = continent;
				mostDangerousValue = continentValue;
			}
		}
		
		return mostDangerousContinent;
	}
	
	protected struct ContinentToConquer{
		public Continent continent;
		public float points;
	}
	
	protected struct NationOffensivePossibility{
		public Nation nation;
		public float offensiveCapacity;
	}
	
	/// <summary>
	/// Scores each continent that is not fully owned but holds at least one of the player's nations
	/// as owned-nation share times owned-troop share, raised by 25% or 10% for objective ranks 1
	/// and 2 in objective games, highest first. E.g. 2 of 4 nations and 6 of 12 troops give 0.25,
	/// or 0.3125 at rank 1.
	/// </summary>
	protected List< ContinentToConquer> GetContinentsToConquer(){
		List<ContinentToConquer> continentsToConquer = new List<ContinentToConquer>();
		foreach(Continent continent in player.game.map.continents){
			
			if(!continent.IsOwnedBy(player)){
				float continentEvaluationPoints = 0;
				
				float numberOfOwnedNationsFromThisContinent = continent.GetNationCountOwnedBy(player);
				if(numberOfOwnedNationsFromThisContinent == 0){
					continue;
				}
				
				float numberOfNationsInTheContinent = continent.nations.Count;
				float nationControlPercentage = 1;
				if(numberOfNationsInTheContinent > 0){
					nationControlPercentage = numberOfOwnedNationsFromThisContinent / numberOfNationsInTheContinent;					
				}
				
				float troopControlPercentage = continent.GetTroopCountOwnedBy(player) / (float) continent.GetTroopCount();
				
				continentEvaluationPoints = nationControlPercentage * troopControlPercentage;
				
				if(game.GameType == GameType.OBJECTIVE_GAME_TYPE){
					int rank =  ObjectiveManager.getContinentToConquer(player.objectiveId, continent);
					if(rank == 1){
						continentEvaluationPoints *= 1.25f;
					}else if (rank == 2){
						continentEvaluationPoints *= 1.1f;
					}
					
				}

				
				ContinentToConquer ctc;
				ctc = new ContinentToConquer();
				ctc.continent = continent;
				ctc.points = continentEvaluationPoints;
				
				continentsToConquer.Add(ctc);
			}
		}
		
		// Comparison is reversed so the highest points sort first.
		continentsToConquer.Sort(delegate(ContinentToConquer x, ContinentToConquer y) {
            if (x.points > y.points)
            {
                return -1;
            }
            if (x.points < y.points)
            {
                return 1;
            }
			return 0;
        }
		);
		
		
		return continentsToConquer;
	}
	
	/// <summary>
	/// Returns three times the average troops on neighbours owned by another player, in integer
	/// arithmetic, or 0 with none; e.g. neighbours with 2 and 5 troops give 7 * 3 / 2 = 10.
	/// </summary>
	protected int CalculateTroopsNeededToAttack(Nation nation){
		int count = 0;
		int totalTroops = 0;
		foreach(Nation n in nation.connections){
			if(n.Owner != null && n.Owner != player){
				count ++;
				totalTroops += n.Troops;
			}
		}
		
		if(count > 0){
			return totalTroops * 3 / count;
		}
		
		return 0;
	}
	
	/// <summary>
	/// True when any of the given continents lists the nation.
	/// </summary>
	protected bool IsNationInContinents( List<Continent> continents, Nation nation){
		foreach(Continent continent in continents){
			if(continent.nations.Contains(nation)){
				return true;
			}
		}
		return false;
	}
}
