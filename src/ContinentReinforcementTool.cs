/*
 * Runs the step where the local player spreads continent bonus troops, one owned continent at a
 * time. On enable it fetches the owned continents, sets the reinforcement pool to the first
 * continent's value and highlights that continent's nations. Taps pick a nation of that continent,
 * and AddTroop and SubtractTroop move single troops between the pool and that nation; each move is
 * tracked in placedTroops and mirrored in the nation's TextMesh label. Ok drops the finished
 * continent and loads the next one. doAction then turns all of placedTroops into one place-troop
 * action.
 */
using UnityEngine;

using System.Collections.Generic;

using App42.ShopAssist.Utils;

public class ContinentReinforcementTool : LocalPlayerTool
{
	
	/// <summary>
	/// The nation that AddTroop and SubtractTroop act on; it stays null until a valid tap and is
	/// reset by Ok and OnDisable.
	/// </summary>
	public Nation selectedNation;
	/// <summary>
	/// Glow shown on the selected nation; it is destroyed before a new one is made, so only one
	/// exists at a time.
	/// </summary>
	public GameObject selectedNationGlow;
	/// <summary>
	/// Troops placed per nation in this session, created in Awake; entries start at 0 on the first
	/// valid tap and are cleared only in OnDisable, so they span every continent handled before the
	/// tool is disabled.
	/// </summary>
	private Dictionary<Nation, int> placedTroops;
	
	/// <summary>
	/// Keys under which slide and widen animations are registered with EffectManager, so
	/// RemoveEffects can cancel them by key.
	/// </summary>
	protected const string TRANSLATE_EFFECT_KEY = "CONTINENT_REINFORCEMENT_TOOL_TRANSLATE_EFFECT_KEY";
    protected const string WIDEN_EFFECT_KEY = "CONTINENT_REINFORCEMENT_TOOL_WIDEN_EFFECT_KEY";
    protected const string CONTINENT_TRANSLATE_EFFECT_KEY = "CONTINENT_TRANSLANTE_CONTINENT_REINFORCEMENT_TOOL_TRANSLATE_EFFECT_KEY" ;
	/// <summary>
	/// Continents still awaiting their bonus; index 0 is the one being placed, and Ok removes it.
	/// </summary>
	private List<Continent> continents;
	
	public ContinentReinforcementTool()
	{
		
	}
	/// <summary>
	/// Unity calls Awake before the first OnEnable, so the dictionary exists before any tap
	/// arrives.
	/// </summary>
	private void Awake()
	{
		placedTroops = new Dictionary<Nation, int>();
	}
	
	public void OnEnable()
	{
		// The base call fills localPlayer, which the next line needs.
		base.OnEnable();
		continents = localPlayer.GetOwnedContinents();
		
		if(continents.Count==0)
		{
			Debug.Log("Error, shouldn't happen");
		}
				
		// The pool equals the continent's bonus value; a continent worth 3 gives 3 troops to
		// spread over its nations.
		localPlayer.Reinforcements = continents[0].value;
		// Set the glow to the continent...
		GlowForContinent(continents[0]);
	}
	
	/// <summary>
	/// Tints every nation of the continent in the player's colour and adds a glow to each, then
	/// asks the view controller to highlight the continent at the head of the list.
	/// </summary>
	private void GlowForContinent(Continent continent)
	{
		foreach(Nation n in continent.nations)
		{
			EffectManager.instance.AddEffect( new ChangeColorEffect(1.0f, ColorManager.getColor(localPlayer.colorId), n.gameObject));
			Glow.CreateGlowFor(n, true);
		}

		GameViewController.Instance.AddHighlightReinforcementContinentNation(localPlayer, continents[0]);
	}

	public override void OnTap(Nation nation)
	{ 

		// Only an owned nation of the current continent can take these troops; any other tap,
		// including a null nation, goes to the error popup.
		if(nation != null && nation.Owner == localPlayer && nation.continent == continents[0])
		{
			if(selectedNation != null)
			{
				GameObject.Destroy(selectedNationGlow);
			}
			selectedNation = nation;
			selectedNationGlow = Glow.CreateGlowFor(selectedNation);
			
			// A zero entry lets SubtractTroop's TryGetValue succeed, and lets UpdateUserInterface
			// disable Minus until a troop is added.
			if(placedTroops.ContainsKey(nation) == false)
			{
				placedTroops.Add(nation, 0);
			}
			
			UpdateUserInterface();
		}
		else 
		{
			//User tapped another country. Opening the popup.
			AudioManager.instance.PlaySfx("error");
			// The popup names the continent whose troops must be placed first.
			gameViewController.reagrupePopUp.SetActive(true);
			gameViewController.RegroupPopUpContinentText.text = Localization.Instance.Localize(continents[0].localizationKey);
		}
	}
	
	/// <summary>
	/// Gives one troop back from the selected nation to the pool when its entry is above zero. A
	/// nation with no entry returns before the label or the UI is touched.
	/// </summary>
	public override void SubtractTroop()
	{
		int currentPlaced;
		
		if(placedTroops.TryGetValue(selectedNation, out currentPlaced))
		{
			if(currentPlaced > 0)
			{
				// The entry and the pool move in opposite directions, so placed plus pool stays
				// equal to the continent's value.
				placedTroops[selectedNation] = placedTroops[selectedNation] - 1;
				localPlayer.Reinforcements = localPlayer.Reinforcements + 1;
				
				currentPlaced--;
				AudioManager.instance.PlaySfx("snd_click");
			}
		}
		else
		{
			return;
		}
		TextMesh selectedNationTroops = selectedNation.gameObject.GetComponentInChildren<TextMesh>();
		selectedNationTroops.text = (int.Parse(selectedNationTroops.text) - 1).ToString();
		UpdateUserInterface();
	}
	
	/// <summary>
	/// Does nothing when the pool is empty; otherwise takes one troop from the pool, raises the
	/// nation's entry and its label by one, and refreshes. Example: with a pool of 3 and a label of
	/// "5", the pool becomes 2, the entry 1 and the label "6".
	/// </summary>
	public override void AddTroop()
	{
		if(localPlayer.Reinforcements == 0){
			return;
		}
		localPlayer.Reinforcements--;

		int currentPlaced;
		
		if(placedTroops.TryGetValue(selectedNation, out currentPlaced))
		{
			placedTroops[selectedNation] = placedTroops[selectedNation] + 1;
			
			currentPlaced++;
			
		}
		AudioManager.instance.PlaySfx("snd_click");
		
		TextMesh selectedNationTroops = selectedNation.gameObject.GetComponentInChildren<TextMesh>();
		selectedNationTroops.text = (int.Parse(selectedNationTroops.text) + 1).ToString();
		UpdateUserInterface();
	}
	/// <summary>
	/// Closes the current continent. Removing index 0 moves the next continent to the front, which
	/// then gets its value as the pool and its glow. Banners are hidden here, so
	/// UpdateUserInterface sees incorporacion inactive and slides the panel open again.
	/// </summary>
	public override void Ok()
	{

        if(selectedNationGlow != null)
		{
			GameObject.Destroy(selectedNationGlow);
        }
		


		continents.Remove(continents[0]);
		
		// Check to see if the client has other continents awaiting...
		if(continents.Count != 0)
		{
			localPlayer.Reinforcements = continents[0].value;
			GlowForContinent(continents[0]);
		}		
		
		selectedNation = null;

        if (selectedNationGlow != null)
        {
            GameObject.Destroy(selectedNationGlow);
        }
		RemoveEffects();
		gameViewController.incorporacion.SetActive(false);
		gameViewController.continentBanner.gameObject.SetActive(false);
		UpdateUserInterface();
	}
	
	/// <summary>
	/// Cancels the three animations this tool registers, looked up by key.
	/// </summary>
	protected void RemoveEffects()
	{
		EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
        EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
        EffectManager.instance.RemoveEffect(CONTINENT_TRANSLATE_EFFECT_KEY, true);
	}
	
	/// <summary>
	/// Rebuilds the panel from selectedNation, placedTroops, the pool and the number of continents
	/// left, and opens the banner with an animation when it is hidden.
	/// </summary>
	public override void UpdateUserInterface()
	{
		gameViewController.StatusButton.gameObject.SetActive(false);
		
		
		// Shows the selected nation's current label, or "-" when none is selected.
		gameViewController.currentPlayerSelectedNationTroopsToAdd.text = (selectedNation == null) ? "-" : selectedNation.gameObject.GetComponentInChildren<TextMesh>().text;
		gameViewController.StatusLabel.text = Localization.Instance.Localize("FinishPlacingTroops");
		
		if(gameViewController.incorporacion.activeInHierarchy == false)
		{
			// Change the size of the banner to open it in order to see the details.
			gameViewController.incorporacion.SetActive(true);


			gameViewController.countryBanner.GetComponent<RectTransform>().sizeDelta = new Vector2(535, gameViewController.countryBanner.GetComponent<RectTransform>().sizeDelta.y);
			// A panel at positive x is moved to the mirrored negative x, and the slide below
			// returns it; for example x 200 jumps to -200 and slides back to 200.
			if(0 < gameViewController.incorporacion.transform.position.x)
			{
				gameViewController.incorporacion.transform.position = new Vector3( -gameViewController.incorporacion.transform.position.x, gameViewController.incorporacion.transform.position.y, gameViewController.incorporacion.transform.position.z);
			}	
			
			// When the slide ends, the continent banner shows the continent's name and slides up
			// from the height of AvailableUnits to its own saved height.
			EffectManager.instance.AddEffect(TRANSLATE_EFFECT_KEY, new TranslateEffect( 0.5f, new Vector3( -gameViewController.incorporacion.transform.position.x, gameViewController.incorporacion.transform.position.y, gameViewController.incorporacion.transform.position.z), gameViewController.incorporacion.transform, delegate()
			{
				// Show the continent banner.
				gameViewController.continentBanner.gameObject.SetActive(true);
				// Put the text about the continent.
				gameViewController.continentBannerText.text = Localization.Instance.Localize(continents[0].localizationKey);
				// Remember the Y of the banner to move it back there.
				float continentPositionY = gameViewController.continentBanner.transform.position.y;
				
				// The banner's world y is saved before this jump, so the next slide can return it
				// there.
				gameViewController.continentBanner.transform.localPosition = new Vector3(gameViewController.continentBanner.transform.localPosition.x, gameViewController.AvailableUnits.transform.localPosition.y, gameViewController.continentBanner.transform.localPosition.z);

				EffectManager.instance.AddEffect(CONTINENT_TRANSLATE_EFFECT_KEY, new TranslateEffect(0.5f, new Vector3(gameViewController.continentBanner.transform.position.x, continentPositionY, gameViewController.continentBanner.transform.position.z), gameViewController.continentBanner.transform, null));
			}));
		}
		else
		{
			if(selectedNation != null)
			{
				// With the panel already open, picking a nation widens countryBanner from 535 to
				// 1115 over 0.5 seconds.
				EffectManager.instance.AddEffect(WIDEN_EFFECT_KEY, new WidenEffect( 1115, 0.5f, gameViewController.countryBanner.GetComponent<RectTransform>()));
			}
		}
		gameViewController.ataque.SetActive(false);
		gameViewController.reagrupe.SetActive(false);
		
		// Minus works only when the selected nation has at least one troop placed this session.
		if(selectedNation != null && placedTroops.ContainsKey(selectedNation))
		{
			if(placedTroops[selectedNation] == 0)
			{
				gameViewController.Minus.interactable = false;
			}
			else
			{
				gameViewController.Minus.interactable = true;
			}}
		else
		{
			gameViewController.Minus.interactable = false;
		}
		
		gameViewController.AvailableUnits.text = (localPlayer.Reinforcements.ToString());
		
		if(localPlayer.Reinforcements > 0)
		{
			gameViewController.Plus.interactable = true;
		}
		else
		{
			gameViewController.Plus.interactable = false;
		}
		
		if(selectedNation != null)
		{
			gameViewController.AddToCountry.text = Localization.Instance.Localize(selectedNation.localizationKey);
			
		}
		else
		{
			gameViewController.AddToCountry.text = " ";
			gameViewController.Minus.interactable = false;
			gameViewController.Plus.interactable = false;
		}
		
		// Ok appears only when the pool is empty and the list does not hold exactly one continent;
		// on the last continent the status button appears instead.
		if(localPlayer.Reinforcements == 0 && continents.Count != 1)
		{
			gameViewController.okButton.SetActive(true);
		}
		else
		{
			gameViewController.okButton.SetActive(false);
		}

		if(localPlayer.Reinforcements == 0 && continents.Count == 1)
		{
			gameViewController.StatusButton.gameObject.SetActive(true);
            
        }
		else
		{
            gameViewController.StatusButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Packs the whole placedTroops dictionary into one action queued on the local player, and also
	/// sends it when the game is online.
	/// </summary>
	public override void doAction()
	{
		
		PlaceTroopAction action = ActionFactory.Instance.CreatePlaceTroopAction(localPlayer, placedTroops);
		localPlayer.AddActionToQueue(action);
		gameViewController.incorporacion.SetActive(false);
		gameViewController.continentBanner.gameObject.SetActive(false);

		if(gameViewController.OnlineGame){
			gameViewController.SendAction(action);
		}
	}

	/// <summary>
	/// Ends the session by dropping the glow, all placed counts and the selection.
	/// </summary>
	public override void OnDisable()
	{
        if (selectedNationGlow != null)
        {
            GameObject.Destroy(selectedNationGlow);
        }
        placedTroops.Clear();

        selectedNation = null;
    }
    
	
	
}
