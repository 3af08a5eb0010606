/*
 * Groups nations into a continent and answers ownership, troop-count and placement questions by
 * scanning its nations list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Continent : MonoBehaviour{
	public contName contName;
	//Unity doesn't support ñ char when building the project,
	// this is a hack to solve it
	public string localizationKey;
    public List<Nation> nations;
	//Max number of the same type of point this continent contributes to the game
	public int value;
	
	/// <summary>
	/// Also true for an empty list; unowned nations fail unless null is passed as the player.
	/// </summary>
	public bool IsOwnedBy( Player player ){
		foreach(Nation n in nations){
			if(n.Owner != player ){
				return false;
			}
		}	
		return true;
	}
	
	/// <summary>
	/// Returns the owner's nation with the most connections, the earlier one on ties, or null when
	/// the owner holds none here.
	/// </summary>
	public Nation GetMostConnectedNation(Player owner){
		Nation chosenNation = null;
		for(int i= 0; i < nations.Count; i++){
			Nation nation = nations[i];
			
			if( nation.Owner == owner ){
				
				if( chosenNation == null || nation.connections.Count > chosenNation.connections.Count){
					chosenNation = nation;
				}
			}
		}
		
		return chosenNation;
	}
	
	/// <summary>
	/// Among unowned nations, picks the one with the most neighbours held by the owner; because of
	/// &gt;=, a later nation wins ties and one with zero friendly neighbours can still be chosen.
	/// Null only when every nation is owned.
	/// </summary>
	public Nation GetEmptyNationWithMostFriendlyConnections(Player owner){
		Nation nationWithMostFriendlyConnections = null;
		float friendlyConnectionsCountForNation = 0;
		for(int i= 0; i < nations.Count; i++){
			Nation nation = nations[i];
			if(nation.Owner != null){
				continue;
			}
			
			float friendlyConnections = 0;
			foreach(Nation connection in nation.connections){
				if(connection.Owner == owner){
					friendlyConnections ++;
				}
			}
			
			if(friendlyConnections >= friendlyConnectionsCountForNation){
				nationWithMostFriendlyConnections = nation;
 				friendlyConnectionsCountForNation = friendlyConnections;
			} 
		}

		return nationWithMostFriendlyConnections;		
	}
	
	public int GetNationCountOwnedBy( Player player){
		int count = 0;
		for(int i = 0; i < nations.Count; i ++){
			if(nations[i].Owner == player){
				count ++;
			}
		}
		return count;
	}
	
	public int GetTroopCountOwnedBy( Player player){
		int count = 0;
		for(int i = 0; i < nations.Count; i ++){
			if(nations[i].Owner == player){
				count += nations[i].Troops;
			}
		}
		return count;
	}
	
	public int GetTroopCount(){
		int count = 0;
		for(int i = 0; i < nations.Count; i ++){
			count += nations[i].Troops;
		}
		return count;
	}
}
