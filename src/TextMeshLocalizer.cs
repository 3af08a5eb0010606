/*
 * On start, replaces the TextMesh's text with the translation of its key, or with the key itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMeshLocalizer : MonoBehaviour
{
    public string localize;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<TextMesh>().text = Localization.Instance.Localize(localize);
    }
}
