/*
 * Base class for the phase tools: OnEnable loads the active player from the view controller's Game
 * into localPlayer, and OnDisable clears it, so subclasses call base.OnEnable before reading
 * localPlayer. Every input hook defaults to doing nothing; only UpdateUserInterface must be
 * implemented.
 */
using UnityEngine;

public abstract class LocalPlayerTool : MonoBehaviour {

	public GameViewController gameViewController;
	protected Player localPlayer;
	
	protected LocalPlayerTool()
	{
		
	}
	
	public virtual void OnEnable()
	{
		localPlayer = gameViewController.Game.GetActivePlayer();
	}
	
	public virtual void OnDisable()
	{
		localPlayer = null;
	}
	
	public virtual void doAction()
	{
		
	}
	
	public abstract void UpdateUserInterface();
	
	public virtual void SubtractTroop()
	{
		
	}
	
	public virtual void AddTroop()
	{
		
	}
	
	public virtual void onCancel()
	{
		
	}
	
	public virtual void OnTap(Nation nation)
	{
		
	}
	
	public virtual void OnLongPress(Nation nation)
	{
		
	}
	
	public virtual void Ok()
	{
		
	}
	
	public virtual void OnChangingPhase()
	{
		
	}
}
