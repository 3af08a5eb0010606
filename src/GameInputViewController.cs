/*
 * Turns presses on a nation into tap actions: a short press released without a drag sends one tap,
 * and a press held past initialHoldTime sends taps repeatedly from Update until it is released or
 * dragged. OnPress and OnDrag only set shared flags and timers, and Update reads them each frame.
 * Every tap goes through GenerateTouchEvent, which sends a design event and then passes the last
 * touched nation to the player's tool.
 */
using UnityEngine;

public class GameInputViewController : MonoBehaviour
{
	private GameViewController gameViewController;

	private bool isPressed = false;
	private bool held = false;
	private bool dragged = false;
	private float timeHeld = 0f;
	/// <summary>
	/// Counts up between repeats. When the hold starts it is preset to repeatPressTime so the first
	/// repeat fires in that same frame.
	/// </summary>
	private float timeSinceLastTouchEvent = 0f;

	public Nation lastTouchedNation = null;

	/// The time between continuous input events
	public float repeatPressTime = 0.15f;

	/// The amount of time that must pass before pointer-press events are repeatedly sent
	public float initialHoldTime = .5f;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
	/// </summary>
	public static GameInputViewController Instance;
	
	void Awake() {
		gameViewController = GetComponent<GameViewController> ();
		Instance = this;
	}

	void OnDestroy() {
		Instance = null;
	}

	void Start () {
	}

	void Update ()
	{
		if (isPressed && !held) {
			timeHeld += Time.deltaTime;
			if (timeHeld > initialHoldTime) {
				held = true;
				// This preset makes the held block below fire right away. With the defaults, a
				// press kept down past 0.5 s taps once, then again every 0.15 s.
				timeSinceLastTouchEvent = repeatPressTime;
			}
		}
		
		if (held) {
			timeSinceLastTouchEvent += Time.deltaTime;
			if (timeSinceLastTouchEvent >= repeatPressTime) {
				GenerateTouchEvent(true);
				// Subtracting keeps the leftover time instead of zeroing it, so the repeat rate
				// does not drift on slow frames.
				timeSinceLastTouchEvent -= repeatPressTime;
			}
		}
	}

	public void OnPress(bool isDown, Nation nation)
	{
		if (isDown) 
		{
			// record press time
			timeHeld = 0f;
			isPressed = true;
			held = false;
			dragged = false;
			lastTouchedNation = nation;
		}
		else 
		{
			isPressed = false;
			// A release that ends a hold sends no tap, because the hold has already produced its
			// repeats.
			if (held) {
				held = false;
			}
			else {
				// Send tap event
				if (!dragged)
				{
					GenerateTouchEvent(held);
				}
			}
		}
	}

	void OnDrag(Vector2 delta)
	{
		// A drag cancels the press and any hold, and the dragged flag stops the release from
		// counting as a tap.
		held = false;
		isPressed = false;
		dragged = true;
	}

	private void GenerateTouchEvent(bool held) {
		if (lastTouchedNation != null) 
		{
			// A tap acts only when the active player is local, has a tool and has no queued
			// actions. Otherwise it is dropped and no design event is sent.
			if (gameViewController.IsPlayerLocal (gameViewController.Game.GetActivePlayer()) && gameViewController.playerTool != null && gameViewController.Game.GetActivePlayer ().ActionQueue.Count == 0) 
			{
				string screen;
				if (Data.Instance.online)
				{
					screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
				}
				else
				{
					screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
				}
				DesignEventsSender.instance.SendDesignEvent(screen,
				                                            DesignEventsSender.instance.WITHOUT_POPUP,
				                                            Localization.Instance.Localize(lastTouchedNation.localizationKey).ToLower() + "_country_button",
				                                            0f);
				gameViewController.playerTool.OnTap(lastTouchedNation);
			}
		}
	}
}
