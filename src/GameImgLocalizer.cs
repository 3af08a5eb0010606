/*
 * On Start, swaps the Image's sprite for the localized image named by key and, when
 * overrideButtonState is set, gives the Button a SpriteState built from the localized highlighted,
 * pressed and disabled names.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameImgLocalizer : MonoBehaviour {

	public string key;
	
	public bool overrideButtonState;
	public string highlightedSprite;
	public string pressedSprite;
	public string disabledSprite;
	
	// Use this for initialization
	void Start () {
		
		gameObject.GetComponent<Image>().sprite = Localization.Instance.LocalizeGameImg (key);
		
		if (overrideButtonState) {
			
			//Set default sprite
			SpriteState ss = new SpriteState();
			
			// A name left empty skips that state, so it stays unset in the new SpriteState.
			if (highlightedSprite != string.Empty) {
				ss.highlightedSprite = Localization.Instance.LocalizeGameImg (highlightedSprite);
			}
			if (pressedSprite != string.Empty) {
				ss.pressedSprite = Localization.Instance.LocalizeGameImg (pressedSprite);
			}
			if (disabledSprite != string.Empty) {
				ss.disabledSprite = Localization.Instance.LocalizeGameImg (disabledSprite);
			}
			
			//Assign it to the button
			gameObject.GetComponent<Button>().spriteState = ss;
		}
	}
}
