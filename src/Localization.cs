/*
 * Provides translated strings and sprites through a lazily created singleton. The first access to
 * Instance finds or creates the component and applies the system language. SetLanguage then fills
 * a key-to-text table from JSON and sets the folder prefix that LocalizeImg uses.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SocialPlatforms;

public class Localization : MonoBehaviour
{
    public string language;
    public string languagePrefix;
    private static Localization instance;
    Hashtable dictionnary;

    public static Localization Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Localization>();
                if (instance == null)
                {
                    GameObject go = new GameObject("Localization", typeof(Localization));
                    DontDestroyOnLoad(go);
                    instance = go.GetComponent<Localization>();
                }
                // This runs on first access even for an instance found in the scene, so a language
                // set in the inspector is replaced by the system default.
                instance.SetLanguage(GetDefaultLanguage());
            }

            return instance;
        }
    }

    public void SetLanguage(string language)
    {
        Debug.Log("SET LANGUAGE language=" + language);

        this.language = language;

        TextAsset asset = Resources.Load("ChineseWS", typeof(TextAsset)) as TextAsset;

        if (asset != null)
        {
            dictionnary = MiniJsonExtensions.hashtableFromJson(asset.text);
        }
        else
        {
            Debug.LogError("Text asset for " + language + " not found");
            // With no table, Localize returns every key unchanged.
            dictionnary = null;
        }

        this.SetPrefix(language);
    }


    
    private void SetPrefix(string language)
    {
        // An unrecognised language leaves languagePrefix as it was.
        switch (language)
        {
            case "Spanish":
                languagePrefix = "SP";
                break;
            case "English":
                languagePrefix = "EN";
                break;
            case "Portuguese":
                languagePrefix = "PT";
                break;
            case "Chinese":
                languagePrefix = "CH";
                break;
        }
    }

    /// <summary>
    /// Maps the device language to one of the four names SetPrefix knows. All Chinese variants
    /// become "Chinese".
    /// </summary>
    static string GetDefaultLanguage()
    {
        string result = string.Empty;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Portuguese:
                result = "Portuguese";
                break;
            case SystemLanguage.Spanish:
                result = "Spanish";
                break;
            case SystemLanguage.Chinese:
                result = "Chinese";
                break;
            case SystemLanguage.ChineseSimplified:
                result = "Chinese";
                break;
            case SystemLanguage.ChineseTraditional:
                result = "Chinese";
                break;
			// Any other system language falls back to English.
			default:
				result = "English";
				break;
        }

        return result;
    }

    public string Localize(string key)
    {
        if (dictionnary != null && dictionnary.Contains(key))
            return (string)dictionnary[key];

        // A missing key is returned as is, so untranslated text shows the key itself.
        return key;
    }

    public Sprite LocalizeImg(string key)
    {
		// Builds a Resources path from the prefix; for example, Spanish gives "SP/" + key. A
		// sprite that isn't there loads as null.
		return Resources.Load<Sprite>(languagePrefix + "/" + key);
    }

    public Sprite LocalizeGameImg(string key)
    {
        return Resources.Load<Sprite>("CH/" + key);
    }
}
