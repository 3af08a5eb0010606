/*
 * Fills the profile screen with name and email from PlayerPrefs and asks JDSManager for the image
 * URL, rank, points and achievements. The image comes back through getUrlImageCallback, which
 * downloads it in a coroutine and turns it into a centred sprite. Clicking an achievement calls
 * showAchievement, which fills the detail fields, deactivates the children of the previously
 * selected icon and activates those of the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Collections;

public class ProfileViewController : MonoBehaviour {

	public Image profileImg;
	public Text userName;
	public Text email;
	public Text position;
	public Text points;

	public GameObject achievementIconPrefab;
	public GameObject grid;

	public Image achievementImg;
	public Text achievementName;
	public Text achievementDescription;

	public GameObject currentAchievement;

	
	public static ProfileViewController Instance{
		get {
			return FindObjectOfType(typeof(ProfileViewController)) as ProfileViewController;
		}
	}

	void Start () {
		userName.text = PlayerPrefs.GetString ("PlayerName");
		email.text = PlayerPrefs.GetString ("PlayerEmail");

		JDSManager jDSManager = new JDSManager ();
		jDSManager.getUrlImage (email.text);

		jDSManager.getUserRank (position, false);
		jDSManager.getUserPoints ();

		// Thirty icons, numbered 0 to 29 through Init, are created before getAchievemens is
		// called.
		for (int i = 0; i<30; ++i) {
			GameObject achievementIcon = Instantiate(achievementIconPrefab) as GameObject;
			AchievementIcon ai = achievementIcon.GetComponent<AchievementIcon>();
			ai.Init(i);
			achievementIcon.transform.SetParent(grid.transform);
			achievementIcon.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		jDSManager.getAchievemens ();
	}

	public void getUrlImageCallback(string imageURL){
		StartCoroutine (downloadProfileImg (imageURL));
	}

	IEnumerator downloadProfileImg(string url)
	{
		// This 1x1 texture is destroyed and replaced by the downloaded one once the request finishes.
		Texture2D texture = new Texture2D (1, 1);
		
		WWW www = new WWW(url);
		// Waits until the download finishes before the texture is read.
		yield return www;
		Destroy (texture);
		texture = www.texture;
		www.Dispose ();
		
		// Uses the whole texture with its pivot at the centre.
		profileImg.sprite = Sprite.Create(texture,new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		// Sets the tint to white so the downloaded image shows in its own colours.
		profileImg.color = Color.white;
	}

	public void showAchievement(GameObject selectedAchievement, string name, string description, Sprite sprite){

		achievementImg.sprite = sprite;
		achievementName.text = name;
		achievementDescription.text = description;

		// On the first selection there is no previous icon to clear.
		if (currentAchievement != null) {
			foreach(Transform child in currentAchievement.transform){
				child.gameObject.SetActive(false);
			}
		}

		currentAchievement = selectedAchievement;
		foreach(Transform child in currentAchievement.transform){
			child.gameObject.SetActive(true);
		}

	}

	
	public void Back(){
		Application.LoadLevel("Menu");
	}
}
