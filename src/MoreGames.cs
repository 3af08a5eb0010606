using UnityEngine;

/// <summary>
/// The house ad's link, set by AdServices; clicking the ad opens it.
/// </summary>
public class MoreGames : MonoBehaviour
{
	public static string redirectUrl;

	public void OnClick()
	{
		Application.OpenURL(redirectUrl);
	}
}
