/*
 * Fills one game-over row for a player: name, rank, colours, and a border that marks local players
 * and the winner. A button can call ShowObjectiveAndStats to open the shared stats panel for this
 * row's player.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverCell : MonoBehaviour {
	public Player player;

	public Text position;

	public Text playerNameLabel;

	public GameObject Crown;

	public Image border;
	public Sprite WinnerBorder;
	public Sprite localBorder;
	public Sprite looserNameBG;

	public Image NameBG;
	public Image positionBG;
	public Image circleBG;
	public Image borderBG;

	public void Init(Player player, int position)
	{
		this.player = player;
		playerNameLabel.text = player.playerName;
		// The rank is put in front of the label's existing text, so that text works as a suffix.
		// Calling Init twice adds the number again.
		this.position.text = position.ToString() +  this.position.text;
		circleBG.color = ColorManager.getColor (player.colorId);
		
		if (GameViewController.Instance.IsPlayerLocal(player))
		{
			border.sprite = localBorder;
			borderBG.color = ColorManager.getColor (player.colorId);
			this.position.color = ColorManager.getColor (player.colorId);
		}
		else 
		{
			positionBG.color = ColorManager.getColor (player.colorId);
		}

		// Coming after the local check, the winner border replaces the local border when the local
		// player won.
		if (player == Game.Instance.winner) {
			Crown.SetActive (true);
			border.sprite = WinnerBorder;
		} else {
			NameBG.sprite = looserNameBG;
		}
	}

	public void ShowObjectiveAndStats()
	{
		// Making mainPanel the first sibling draws it behind the other children of its parent
		// while the stats are shown.
		GameOverViewController.Instance.mainPanel.transform.SetAsFirstSibling ();
		GameOverViewController.Instance.ShowObjectiveAndStats (player);
	}
}
