/*
 * Draws a black copy of a nation's sprite over it and animates its alpha between 0 and 0.3, either
 * pulsing forever or doing one fade in, hold and fade out before destroying itself.
 */
using UnityEngine;

public class DarkDimGlow : MonoBehaviour {

	private float velocity = 0.8f;

	private SpriteRenderer sprite;

	private float time;
	private float alpha;
	private bool dir;

	private bool glowOnce;

	void Start () {
		sprite = GetComponent<SpriteRenderer> ();
	}
	
	void Update () {
		// In one-shot mode time grows 0.8 per second: alpha rises over 0 to 0.5, holds until 1 and
		// falls until 1.25; at 1.1 it is 1 - 0.1/0.25 = 0.6, then 0.18 after the 0.3 scale.
		if(glowOnce) {
			time += Time.deltaTime * velocity;
			if(time <= 0.5f) {
				alpha = time / 0.5f;
			} else if(time <= 1f)  {
				alpha = 1f;
			} else if(time <= 1.25f) {
				alpha = 1f - (time - 1f) / 0.25f;
			} else {
				alpha = 0f;
				Destroy(gameObject);
			}

			alpha *= 0.3f;
			sprite.color = new Color(0, 0, 0, alpha);
		} else {
			// dir starts false, so the first frame pushes time below 0, clamps it and flips to
			// rising; time then bounces between 0 and 0.5, each leg taking 0.625 seconds.
			time = dir? time + Time.deltaTime * velocity: time - Time.deltaTime * velocity;
			if(time >= 0.5f) {
				time = 0.5f;
				dir = !dir;
			} else if(time <= 0f) {
				time = 0f;
				dir = !dir;
			}

			alpha = time / 0.5f;
			
			alpha *= 0.3f;
			sprite.color = new Color(0, 0, 0, alpha);
		}

	}

	public static GameObject CreateGlowFor(Nation nation) {
		return CreateGlowFor (nation, false);
	}

	/// <summary>
	/// The copy takes the nation's sprite and position offset by -0.01 on z; glowOnce is set right
	/// after creation, before the new component's first Update reads it. A null nation returns
	/// null.
	/// </summary>
	public static GameObject CreateGlowFor(Nation nation, bool glowOnce) {
		if (nation == null) {
			return null;
		}
		
		GameObject go = new GameObject ("Dark Glow ");
		go.transform.position = nation.transform.position + new Vector3 (0f, 0f, -0.01f);
		SpriteRenderer render = go.AddComponent<SpriteRenderer> ();
		SpriteRenderer nationSprite = nation.GetComponent<SpriteRenderer>();
		render.sprite = nationSprite.sprite;
		render.color = new Color (0f, 0f, 0f, 0f);
		
		DarkDimGlow glow = go.AddComponent<DarkDimGlow> ();
		glow.glowOnce = glowOnce;
				
		return go;
	}
}
