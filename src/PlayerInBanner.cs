using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the PlayersBanner: the player's name and colour, the turn ring, the status text,
/// the rank in the round and the dead and last-in-round marks.
/// </summary>
public class PlayerInBanner : MonoBehaviour {

	public Player player;
	public int position;
	public Text playerName;
	public Image colorImage;
	public Image ring;
	public Text playerStatus;
	public Text positionText;
	public GameObject Dead;
	public GameObject Last;

	public void Init (Player player, int position) {
		this.player = player;
		this.position = position;
		playerName.text = player.playerName;
		colorImage.color = ColorManager.getColor(player.colorId);
		playerStatus.text = string.Empty;
		positionText.text = (position + 1).ToString();
		Dead.SetActive(false);
		Last.SetActive(false);
	}

	public void setDead () {
		Dead.SetActive(true);
	}

	public void setLast (bool last) {
		Last.SetActive(last);
	}
}
