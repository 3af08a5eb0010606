/*
 * On start, replaces the Text's content with the translation of its key.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour
{
    public string localize;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<Text>().text = Localization.Instance.Localize(localize);
    }
}
