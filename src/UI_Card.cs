/*
 * Displays one card in the cards popup and animates its selected state. A click toggles the
 * selection, notifies CardsViewController and restarts a one-second animation that Update plays by
 * growing or shrinking a filler element and fading colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Card : MonoBehaviour {
	public Text countryName;
	public Image icon;
	public Sprite baloon;
	public Sprite cannon;
	public Sprite ship;
	public Sprite joker;


	public LayoutElement upperFill;
	public bool selected = false;

	public CardsViewController cvg;

	public Card card;

	public Color beige = new Color(0.94f, 0.9f, 0.82f, 1f);


	public void Init(Card card){
		countryName.text = Localization.Instance.Localize(card.Nation.localizationKey).ToUpper();
		this.card = card;
		switch (card.CardType){
		case CardType.BALOON:
			icon.sprite = baloon;
			break;
		case CardType.CANNON:
			icon.sprite = cannon;
			break;
		case CardType.SHIP:
			icon.sprite = ship;
			break;
		case CardType.JOKER:
			icon.sprite = joker;
			break;
		}
		
		cvg = CardsViewController.Instance;
	}

	public float time = 0;
	/// <summary>
	/// time runs from 0 to 1 after each click. The height eases toward 600 or 0 with time as the
	/// blend factor and reaches it exactly once time passes 1, while the colours use time*2 and
	/// finish in half a second.
	/// </summary>
	void Update(){
		if (time < 1){
			time += Time.deltaTime;
			if (selected){
				
				upperFill.preferredHeight = Mathf.Lerp(upperFill.preferredHeight, 600, time);
				GetComponentInChildren<Image> ().color = Color.Lerp (Color.grey, Color.white, time * 2);
				GetComponentInChildren<Text> ().color = Color.Lerp (Color.grey, beige , time * 2);
			}else{
				upperFill.preferredHeight = Mathf.Lerp(upperFill.preferredHeight, 0, time);

				GetComponentInChildren<Image> ().color = Color.Lerp (Color.white, Color.grey, time * 2);
				GetComponentInChildren<Text> ().color = Color.Lerp (beige, Color.grey, time * 2);

			}
		}

	}

	public void OnClick(){
		time = 0;

		string screen;
		if(Data.Instance.online){
			screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
			
		}
		else{
			screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
		}
		// Convert.ToSingle of selected sends 1 when the click deselects the card and 0 when it
		// selects it, because the flag is read before it is flipped.
		DesignEventsSender.instance.SendDesignEvent(screen, DesignEventsSender.instance.CARDS_POPUP, countryName.text.ToLower()+"_card_button", System.Convert.ToSingle(selected));

		if (selected) {
			cvg.cardDeselected (this);

			selected = false;
		} else {
			cvg.cardSelected (this);

			selected = true;	
		}
	}
}
