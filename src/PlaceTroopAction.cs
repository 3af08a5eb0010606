using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Places reinforcements on several nations in one action, taking each amount from the pool of a
/// player that is not local (a local player's tool took them while they were placed).
/// </summary>
public class PlaceTroopAction : PlayerAction {

	private Dictionary< Nation, int> troops;
	
	private bool showGlow = false;
    public AudioClip audioClip;
	#region Init
	//constructor
	public void Init( int actionId, Player actionOrigin, Dictionary< Nation, int> troops ){
		base.Init ( actionId, actionOrigin, PlayerActionType.PLACE_TROOP_ACTION );
		this.troops = troops;
		// Only placements made by a non-local player glow, so a watcher can see where troops
		// landed.
		if(!GameViewController.Instance.IsPlayerLocal(actionOrigin)){
			this.showGlow = true;
		}
	}
	#endregion
	
	protected override void Execute ()
	{
		//Execute the troop placement
		int troopAmount;
        foreach (Nation nation in troops.Keys)
        {
			if(troops.TryGetValue(nation, out troopAmount))
			{
				nation.Troops += troopAmount; 
				if(!GameViewController.Instance.IsPlayerLocal(actionOrigin))
					actionOrigin.Reinforcements -= troopAmount;
				nation.gameObject.GetComponentInChildren<TextMesh>().text = nation.Troops.ToString();
							
				if(showGlow){
					Glow.CreateGlowFor( nation, true );
				}
			}
        }

		base.Execute ();
	}

	public override void Run ()
	{
		base.Run ();
		Execute();
	}
	
	public override Hashtable SaveState ()
	{
		Hashtable ht = base.SaveState ();

		int[] nationIds = new int[troops.Count];
		int[] troopValues = new int[troops.Count];
		
		int troopsValue;
		int i = 0;
		// Ids and amounts are written as two parallel arrays in the same key order; index i in one
		// matches index i in the other.
		foreach(Nation nation in troops.Keys)
		{
			if(troops.TryGetValue(nation, out troopsValue))
			{
				nationIds[i] = nation.nationId;
				troopValues[i] = troopsValue;
			}
			i++;
		}
		
		ht.Add("NationIds", nationIds);
		ht.Add("Troops", troopValues);
		
		return ht;
	}
}
