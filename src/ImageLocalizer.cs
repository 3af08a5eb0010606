/*
 * On start, swaps this Image's sprite for the language-specific one named by key. It can also set
 * the Button's highlighted, pressed and disabled sprites the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageLocalizer : MonoBehaviour
{
    public string key;

    public bool overrideButtonState;
    public string highlightedSprite;
    public string pressedSprite;
    public string disabledSprite;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<Image>().sprite = Localization.Instance.LocalizeImg(key);

        if (overrideButtonState)
        {
            // A fresh SpriteState replaces the button's existing one, so any state whose name is
            // empty ends up with no sprite at all.
            SpriteState state = new SpriteState();

            if (highlightedSprite != string.Empty)
                state.highlightedSprite = Localization.Instance.LocalizeImg(highlightedSprite);

            if (pressedSprite != string.Empty)
                state.pressedSprite = Localization.Instance.LocalizeImg(pressedSprite);

            if (disabledSprite != string.Empty)
                state.disabledSprite = Localization.Instance.LocalizeImg(disabledSprite);

            gameObject.GetComponent<Button>().spriteState = state;
        }
    }
}
