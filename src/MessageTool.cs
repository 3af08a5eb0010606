/*
 * Dismisses the oldest message for the local player by removing index 0 of its list in
 * gameViewController.Messages, then calls an UpdateUserInterface whose body is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageTool : LocalPlayerTool {

	public MessageTool()
	{
		
	}
	
	public override void UpdateUserInterface ()
	{
	}
	
	private void Close()
	{
		List<string> messages = gameViewController.Messages[localPlayer.playerId];
		messages.RemoveAt(0);
		
		UpdateUserInterface();
	}
}
