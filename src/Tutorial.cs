/*
 * Runs a tutorial panel. Enabling it sends a start analytics event and pushes it onto
 * FocusController, and Reset restores the first three child pages and removes it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour, IFocusable {

	void OnEnable()
	{
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory("Tutorial");
		GoogleAnalytics.Client.SetEventAction("Inicio");
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();

        FocusController.Instance.Push(this);
	}

	public void Reset()
	{
		int i = 0;
		// Children are counted in hierarchy order, so the first three stay visible and every later
		// page is hidden.
		foreach (Transform child in transform) 
		{
			if(i < 3) 
			{
				child.gameObject.SetActive(true);
			}
			else 
			{
				child.gameObject.SetActive(false);
			}
			i++;
		}

        FocusController.Instance.Remove(this);
	}

	public void Close()
	{
		Reset();
		gameObject.SetActive(false);
	}

	public void End()
	{
		GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
		GoogleAnalytics.Client.SetEventCategory("Tutorial");
		GoogleAnalytics.Client.SetEventAction("Fin");
		GoogleAnalytics.Client.SetUserId();
		GoogleAnalytics.Client.Send();
		
		// Unlike Close, this leaves the panel itself active.
		this.Reset();
	}

}
