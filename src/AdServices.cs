/*
 * Shows a promotional image on a UI Image and keeps that image and a redirect link current from a
 * remote ads API. On start it shows a bundled texture chosen by system language, seeds PlayerPrefs
 * on the first run, and builds two query URLs from the stored game, resource and version ids. From
 * the second launch on, with local area network reachability, chained coroutines ask whether an
 * update exists, download and save the new image, then fetch the redirect link. Every other path
 * falls back to the saved PNG and the stored redirect. The loading object spins each frame until
 * an image is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;

public class AdServices : MonoBehaviour
{
    public string url;
    string _hasToUpdateURL;
    bool _hasToUpdate;
    string _downloadURL;
    string _redirectURL;
    int _newVersion;

    [NonSerialized]
    public bool allreadyLoaded = false;
    [NonSerialized]
    public byte[] savedTexBytes;
    public Texture2D firstTexture;

    public GameObject loading;
    public GameObject adDeployer;

    public AdPlatform platform = AdPlatform.Android;

    public bool setForIOS = false;

    void Awake()
    {
    }

    void Start()
    {
        // Both the sprite below and the first-run SaveImage read this texture.
        firstTexture = LocalizeImg();

        adDeployer.GetComponent<Image>().sprite = Sprite.Create(firstTexture, new Rect(0, 0, firstTexture.width, firstTexture.height), new Vector2(0.5f, 0.5f));

        // This writes the default store link on every start, so a server link stored in an earlier
        // session is replaced until GetRedirectURL runs again.
        PlayerPrefs.SetString("redirectUrl", "https://play.google.com/store/apps/details?id=com.example.memoquest");

        // iOS mode shows the bundled image and returns before any PlayerPrefs seeding or network
        // request.
        if (setForIOS)
        {
            adDeployer.GetComponent<Image>().enabled = true;
            loading.SetActive(false);
            MoreGames.redirectUrl = PlayerPrefs.GetString("redirectUrl");

            return;
        }

        // A missing key reads as 0, so this block runs only on the first launch.
        if (PlayerPrefs.GetInt("TimesInitialized") < 1)
        {
            // System language picks the game id: Spanish gives 3, Portuguese gives 5 and anything
            // else gives 4. The initial 2 is always replaced.
            int LangSetting = 2;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Spanish:
                    LangSetting = 3;
                    break;

                case SystemLanguage.Portuguese:
                    LangSetting = 5;
                    break;

                default:
                    LangSetting = 4;
                    break;
            }

            PlayerPrefs.SetInt("AdIdGame", LangSetting);

            // The version is what the server compares against when it decides on an update.
            PlayerPrefs.SetInt("AdIdTexture", 1);
            PlayerPrefs.SetInt("AdIdVersion", 1);

            SaveImage(firstTexture);
        }

        // For an English first run this builds ?gameid=4&resourceid=1&currentversion=1.
        _hasToUpdateURL = "http://ads.example/api/Resources/HasToUpdate";
        _hasToUpdateURL += "?gameid=";
        _hasToUpdateURL += PlayerPrefs.GetInt("AdIdGame").ToString();
        _hasToUpdateURL += "&resourceid=";
        _hasToUpdateURL += PlayerPrefs.GetInt("AdIdTexture").ToString();
        _hasToUpdateURL += "&currentversion=";
        _hasToUpdateURL += PlayerPrefs.GetInt("AdIdVersion").ToString();

        _downloadURL = string.Empty;

        _redirectURL = "http://ads.example/api/Resources/GetRedirect";
        _redirectURL += "?gameid=";
        _redirectURL += PlayerPrefs.GetInt("AdIdGame").ToString();
        _redirectURL += "&resourceid=";
        _redirectURL += PlayerPrefs.GetInt("AdIdTexture").ToString();
        _redirectURL += "&platform=";
        _redirectURL += platform.ToString();

        // The counter is raised before the check, so the first launch sees 1 and takes the else
        // branch. The network path runs only from the second launch on.
        PlayerPrefs.SetInt("TimesInitialized", PlayerPrefs.GetInt("TimesInitialized") + 1);

        if (PlayerPrefs.GetInt("TimesInitialized") > 1)
        {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                StartCoroutine(CheckUpdate(_hasToUpdateURL));
            }
            else
            {
                LoadLocalImage();
                SetRedirectUrl();
            }
        }
        else
        {
            SaveImage(firstTexture);
            LoadLocalImage();
            SetRedirectUrl();
        }
    }

    /// <summary>
    /// When ServerResponse.result is true, this keeps imageUrl and version and chains into the
    /// download. Otherwise it falls back to the local image.
    /// </summary>
    IEnumerator CheckUpdate(string url)
	{
        WWW www = new WWW(url);
		yield return www;

		if(www.isDone)
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(www.text);
			SimpleJSON.JSONNode response = N["ServerResponse"];
			bool needToUpdate = response["result"].AsBool;

			_hasToUpdate = needToUpdate;

            if (needToUpdate)
            {
                _downloadURL = (string)response["imageUrl"];
                _newVersion = response["version"].AsInt;
                StartCoroutine(CheckDownload(_downloadURL));
            }
            else
            {
                SetRedirectUrl();
                LoadLocalImage();
            }
        }
	}
	
	IEnumerator CheckDownload(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		// The version is stored only after a successful download, so a failed one asks for the
		// same update on the next launch.
		if(www.isDone && string.IsNullOrEmpty(www.error))
		{
			PlayerPrefs.SetInt("AdIdVersion", _newVersion);
			SaveImage(www.texture);
			SetImage(www.texture);
			StartCoroutine(GetRedirectURL(_redirectURL));
		}
		else
		{
			SetRedirectUrl();
			LoadLocalImage();
		}
	}

	/// <summary>
	/// The link goes into PlayerPrefs first, because SetRedirectUrl reads it back from there.
	/// </summary>
	IEnumerator GetRedirectURL(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(www.text);
		SimpleJSON.JSONNode response = N["ServerResponse"];
		string redirectURL = (string)response["redirectUrl"];

		PlayerPrefs.SetString("redirectUrl", redirectURL);

        SetRedirectUrl();
	}

    void SetRedirectUrl()
    {
        MoreGames.redirectUrl = PlayerPrefs.GetString("redirectUrl");
    }

    void LoadLocalImage()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		// If no saved file exists, the spinner stays visible and the Image is left as it was.
		if(File.Exists(Application.persistentDataPath + "/AdTexture.png"))
		{
			byte[] byteArray = File.ReadAllBytes(Application.persistentDataPath + "/AdTexture.png");
			// LoadImage resizes the texture to the PNG's own dimensions, so the 1920x1080 is only
			// a starting size.
			Texture2D tex = new Texture2D(1920, 1080);
			tex.LoadImage(byteArray);
			SetImage(tex);
		}
    }

	void SetImage(Texture2D pTexture2D)
	{
        adDeployer.GetComponent<Image>().enabled = true;
        adDeployer.GetComponent<Image>().sprite = Sprite.Create(pTexture2D, new Rect(0, 0, pTexture2D.width, pTexture2D.height), new Vector2(0.5f, 0.5f));
        loading.SetActive(false);
	}

    void SaveImage(Texture2D pTexture2D)
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        byte[] textureBytes = pTexture2D.EncodeToPNG();

        // FileMode.Create truncates the previous file, so only the latest image is kept.
        using (Stream stream = File.Open(Application.persistentDataPath + "/AdTexture.png", FileMode.Create))
        {
            stream.Write(textureBytes, 0, textureBytes.Length);
            stream.Seek(0, SeekOrigin.Begin);
            stream.Close();
            stream.Dispose();
        }
    }

    void Update()
    {
        RotateLoadingImage();
    }


    void RotateLoadingImage()
    {
        // This turns 400 degrees per second around z, independent of frame rate through deltaTime.
        if(loading != null)
            loading.transform.Rotate(0, 0, 400 * Time.deltaTime);
    }

    /// <summary>
    /// Every language other than Spanish and Portuguese uses the English folder, the same split
    /// that picks the game id in Start.
    /// </summary>
    public Texture2D LocalizeImg()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:
                return Resources.Load("SP/adTexture") as Texture2D;

            case SystemLanguage.Portuguese:
                return Resources.Load("PT/adTexture") as Texture2D;

            default:
                return Resources.Load("EN/adTexture") as Texture2D;
        }
    }
}
