/*
 * Shows the app version, prefixed with "Ver.: ", in this Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionDisplay : MonoBehaviour 
{
    // Use this for initialization
    void Start()
    {
        GetComponent<Text>().text = "Ver.: " + Application.version;
    }
}
