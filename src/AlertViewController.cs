/*
 * Drives a single modal alert. Showing fills the label, picks between the icon and the victory
 * image, optionally reveals an extra button and remembers one callback; Close hides the panel and
 * runs that callback. Each show replaces the stored callback, so only the latest one runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertViewController : MonoBehaviour
{
    public delegate void AlertClosed();

    private AlertClosed alertClosed;
    public GameObject alertObject;
    public Text label;
    public Image icon;
    public Image victory;
    public Sprite playerLost;
    public Sprite defaultSprite;
    public Button optionalButton;
    public GameObject darkBG;

    /// <summary>
    /// Searches the loaded scene on every access and yields null when no controller exists.
    /// </summary>
    public static AlertViewController Instance
    {
        get
        {
            return FindObjectOfType(typeof(AlertViewController)) as AlertViewController;
        }
    }

    public void Show(string message, AlertClosed alertClosed = null, int sprite = 0)
    {
        if (optionalButton)
            optionalButton.gameObject.SetActive(false);
        ShowDialog(message, alertClosed, sprite);
    }

    public void ShowUpdateAlert(string message, AlertClosed alertClosed, int sprite)
    {
        if (optionalButton)
            optionalButton.gameObject.SetActive(true);
        ShowDialog(message, alertClosed, sprite);
    }

    private void ShowDialog(string message, AlertClosed alertClosed, int sprite)
    {
        if (darkBG)
        {
            darkBG.SetActive(true);
        }
        alertObject.SetActive(true);
        label.text = message;
        // The icon shows and the victory image hides unless sprite code 1 swaps them.
        icon.gameObject.SetActive(true);
        victory.gameObject.SetActive(false);
        // Code 1 shows the victory image and leaves the icon sprite as it was; code 2 sets the
        // loss sprite; any other value, 0 included, sets the default sprite.
        switch (sprite)
        {
            case 1:
                icon.gameObject.SetActive(false);
                victory.gameObject.SetActive(true);
                break;
            case 2: // player perdió
                icon.sprite = playerLost;
                break;
            default: //case 0
                icon.sprite = defaultSprite;
                break;
        }
        this.alertClosed = alertClosed;
    }

    public void Close()
    {
        alertObject.SetActive(false);
        if (alertClosed != null)
        {
            alertClosed();
        }
    }

    /// <summary>
    /// Unlike Close, this hides the panel without running the stored callback.
    /// </summary>
    public void Hide()
    {
        alertObject.SetActive(false);
    }

    public void SetMessage(string message)
    {
        label.text = message;
    }

    public void OptionalButtonAction()
    {
        // Closing first means the stored callback runs before the URL opens.
        this.Close();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.warstrategy");
    }
}
