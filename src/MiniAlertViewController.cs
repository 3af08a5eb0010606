/*
 * Shows a short message that fades in, holds, then fades out at twice the speed, and ignores new
 * messages while one is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniAlertViewController : MonoBehaviour {
	
	public Text msg;
	public Image imgBg;
	
	public float velocity;
	
	public float duration;
	
	private const float fadeDuration = 0.5f;
	
	private float time = 0f;
	
	private bool showing = false;
	
	private float alpha = 0f;
	
	public static MiniAlertViewController Instance{
		get {return FindObjectOfType(typeof(MiniAlertViewController)) as MiniAlertViewController;	}
	}
	
	/// <summary>
	/// Calls made while a message is visible are dropped, not queued.
	/// </summary>
	public void Show(string message)
	{
		if(showing)
			return;
		
		msg.text = message;		
		showing = true;
		time = 0f;
	}
	
	void Update()
	{
		if(showing)
		{
			msg.gameObject.SetActive(true);
			imgBg.gameObject.SetActive(true);
			
			// Example with velocity 1 and duration 2: alpha rises from 0 to 1 over time 0–0.5,
			// holds until 2.5, falls to 0 by 2.75, then the alert hides. Velocity 0 freezes it.
			time += Time.deltaTime * velocity;
			
			if(time <= fadeDuration)
				alpha = time / fadeDuration;
			else if(time <= fadeDuration+duration)
				alpha = 1f;
			else if(time <= fadeDuration+duration+fadeDuration/2f)
				alpha = 1f -  (time-fadeDuration-duration)/(fadeDuration/2f);
			else
			{
				alpha = 0f;
				showing = false;
			}
			
			msg.color = new Color(0.96f,0.87f,0.75f,alpha);
			
			imgBg.color = new Color(1f,1f,1f,alpha);
		}
		else
		{
			msg.gameObject.SetActive(false);
			imgBg.gameObject.SetActive(false);
		}
	}
	
}
