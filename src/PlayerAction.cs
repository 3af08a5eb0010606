/*
 * Base for queued player actions: Init records id, origin and type, Run marks the action started
 * and Execute marks it fully executed. Each subclass here calls base.Run and then its own Execute,
 * which calls base.Execute. SaveState writes the id, origin player id and type name that
 * subclasses extend.
 */
using UnityEngine;
using System.Collections;

public class PlayerAction : MonoBehaviour {

	protected Player actionOrigin;
	public bool started = false;
	public bool fullyExecuted = false;

	protected int actionId;
	
	protected PlayerActionType type;

	public int ActionId{
		get{return actionId;}
	}
	
	public bool Started{
		get{return started;}
	}
	
	public bool FullyExecuted{
		get{return fullyExecuted;}
	}
	
	public PlayerActionType ActionType{
		get{return type;}
	}
	
	public Player ActionOrigin{
		get{return actionOrigin;}
	}
	
	public void Init( int actionId, Player actionOrigin, PlayerActionType type){
		this.actionId = actionId;
		this.actionOrigin = actionOrigin;
		this.type = type;
	}
	
	public virtual void Run(){
		started = true;
	}
	
	protected virtual void Execute(){
		fullyExecuted = true;
	}
	
	public virtual Hashtable SaveState(){
		Hashtable ht = new Hashtable ();
		ht["ActionId"] = actionId;
		ht["FromUserId"] = actionOrigin.playerId;
		ht["ActionType"] = type.ToString();
		return ht;
	}
}
