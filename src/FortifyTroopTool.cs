/*
 * Lets the local player move troops between connected nations they own, logging each single-troop
 * step as a moveNode instead of changing the nations' troop values. A tap on an owned nation with
 * a friendly connection picks the source, and a tap on a connected owned nation picks the target.
 * AddTroop and SubtractTroop append +1 or -1 nodes and adjust both TextMesh labels and the
 * target's numberOfTroopsReceivedThisRound. UpdateUserInterface recomputes glows, panels and
 * buttons, and can undo moves that would leave the source below one troop. OnDisable calls
 * doAction to send every logged node, then resets the labels from the nations' troop values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FortifyTroopTool : LocalPlayerTool {
	
    /// <summary>
    /// Effect keys; the fade key gets the connector index appended, one key per connector image.
    /// </summary>
    protected const string TRANSLATE_EFFECT_KEY = "FORTIFY_TROOP_TOOL_TRANSLATE_EFFECT_KEY";
    protected const string WIDEN_EFFECT_KEY = "FORTIFY_TROOP_TOOL_WIDEN_EFFECT_KEY";
    protected const string FADE_EFFECT_KEY = "FORTIFY_TROOP_TOOL_FADE_EFFECT_KEY";

    /// <summary>
    /// Log of single-troop steps. A +1 followed by a -1 cancel out in the GetTroopsTransfered sums,
    /// but both stay in the list, and doAction sends each as its own action.
    /// </summary>
    public List<moveNode> moveList;
	
	private Nation selectedNation;
	private Nation toNation;
	
    public AudioClip errorAudioClip;
    
    public GameObject selectedNationGlow;
    /// <summary>
    /// Dim glows on the source's owned neighbours, shown while no target is chosen.
    /// </summary>
    private List<GameObject> neighborNationsGlow;
    public GameObject toNationGlow;
		
    public FortifyTroopTool()
    {
    	
    }
    
    /// <summary>
    /// The setter destroys the old source glow and refreshes the UI; code that assigns the field
    /// directly skips both.
    /// </summary>
    public Nation SelectedNation {
        get {
            return selectedNation;
        }
        set
        {
            	if(selectedNationGlow != null)
				{
					GameObject.Destroy(selectedNationGlow);
				}
            selectedNation = value;
            UpdateUserInterface();
        }
    }
    
    public Nation ToNation {
        get {
            return toNation;
        }
        set
        {
            toNation = value;
            UpdateUserInterface();
        }
    }
	
	private void Awake()
	{
		moveList = new List<moveNode>();
		neighborNationsGlow = new List<GameObject>();
	}
	
	/// <summary>
	/// Only the source is cleared here; toNation and moveList keep whatever they held.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		
		selectedNation = null;
	}
	
	public override void Ok()
	{
		// Clears source and target through the properties, each of which refreshes the UI, then
		// cancels the slide, the widen and every per-connector fade.
		SelectedNation = null;
		ToNation = null;
        EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
        EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
        for (int i = 0; i < gameViewController.RegroupConectors.Length; i++)
            EffectManager.instance.RemoveEffect(FADE_EFFECT_KEY + i, true);
        UpdateUserInterface();
	}
    
	// Clear all the data.
	public override void OnDisable()
    {
		// The base call clears localPlayer.
		base.OnDisable();
		if(selectedNationGlow != null)
		{
                GameObject.Destroy(selectedNationGlow.gameObject);
		}
		if(toNationGlow != null)
		{
            GameObject.Destroy(toNationGlow.gameObject);
		}
		ClearNeighborGlows();

        
        // Leaving the tool commits every logged move as an action.
        doAction();
        
		// Reset the troop labels to the original state.
		foreach(moveNode m in moveList)
		{
			// The tool never changes a nation's troops field, so each label is rewritten from it,
			// wiping the preview counts.
			m.from.gameObject.GetComponentInChildren<TextMesh>().text = m.from.troops.ToString();
			m.to.gameObject.GetComponentInChildren<TextMesh>().text = m.to.troops.ToString();
			
		}
		moveList.Clear();
		selectedNation = null;
		toNation = null;

         UpdateUserInterface();
    }
	/// <summary>
	/// Works as a small state machine. With no source, only an owned nation with a friendly
	/// connection becomes the source. Tapping the source again clears both ends and cancels
	/// effects. Another owned nation becomes the target if it is connected to the source, or else
	/// the new source. A nation owned by anyone else plays the error sound.
	/// </summary>
	public override void OnTap(Nation nation)
	{
		if(selectedNation == null)
		{
			if(nation.Owner == localPlayer && nation.HasFriendlyConnection())
			{
				SelectedNation = nation;
			}
			else
			{
				NGUITools.PlaySound(errorAudioClip);
			}
			return;
		}
		else if(selectedNation == nation)
		{
			SelectedNation = null;
			ToNation = null;

        EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
        EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
        for (int i = 0; i < gameViewController.RegroupConectors.Length; i++)
            EffectManager.instance.RemoveEffect(FADE_EFFECT_KEY + i, true);
		}
		
		else if(nation.Owner == localPlayer) 
		{
			if(selectedNation.IsConnectedTo(nation))
			{
				ToNation = nation;
			}
			else
			{
				// The field is set directly, so the setter's glow removal is skipped; the refresh
				// at the end destroys the old glow and makes a new one.
				selectedNation = nation;
                toNation = null;
            }
		}
		else
		{
			NGUITools.PlaySound(errorAudioClip);
		}
		
		UpdateUserInterface();
	}
	/// <summary>
	/// A long press acts exactly like a tap.
	/// </summary>
	public override void OnLongPress(Nation nation)
    {
        OnTap(nation);
    }
	/// <summary>
	/// Undoes one troop: logs a -1 node, raises the source label and lowers the target label. Both
	/// nations must be set; UpdateUserInterface disables Minus otherwise.
	/// </summary>
	public override void SubtractTroop()
	{
		RemoveTroop(selectedNation, toNation);
		
		TextMesh sourceNationTroops = selectedNation.gameObject.GetComponentInChildren<TextMesh>();
		sourceNationTroops.text = (int.Parse(sourceNationTroops.text) + 1).ToString();
		
		TextMesh destinationNationTroops = toNation.gameObject.GetComponentInChildren<TextMesh>();
		destinationNationTroops.text = (int.Parse(destinationNationTroops.text) - 1).ToString();
		UpdateUserInterface();
	}
	
	/// <summary>
	/// Logs a -1 step and lowers the target's received-this-round count.
	/// </summary>
	public void RemoveTroop(Nation from, Nation to)
	{
		to.numberOfTroopsReceivedThisRound--;
		
		moveList.Add(new moveNode(from, to, -1));
	}
	
	public override void AddTroop()
	{
		TransferTroop(selectedNation, toNation);

		TextMesh sourceNationTroops = selectedNation.gameObject.GetComponentInChildren<TextMesh>();
		sourceNationTroops.text = (int.Parse(sourceNationTroops.text) - 1).ToString();
		
		TextMesh destinationNationTroops = toNation.gameObject.GetComponentInChildren<TextMesh>();
		destinationNationTroops.text = (int.Parse(destinationNationTroops.text) + 1).ToString();
		UpdateUserInterface();
	}
	
	/// <summary>
	/// Logs a +1 step and raises the target's received-this-round count.
	/// </summary>
	public void TransferTroop(Nation from, Nation to)
	{
		to.numberOfTroopsReceivedThisRound++;
		
		moveList.Add(new moveNode(from, to, 1));	
	}
	
	/// <summary>
	/// Sends one MoveTroopAction per node, in log order, carrying the node's +1 or -1, for the
	/// active player taken from Game.Instance.
	/// </summary>
	public override void doAction()
	{
        AudioManager.instance.PlaySfx("snd_reagrupar");
        foreach (moveNode m in moveList)
        {
            Player activePlayer = Game.Instance.GetActivePlayer();

            MoveTroopAction action = ActionFactory.Instance.CreateMoveTroopAction(activePlayer, m.from, m.to, m.troops);
            activePlayer.AddActionToQueue(action);

            if (gameViewController.OnlineGame)
            {
                gameViewController.SendAction(action);
            }
        }
		
	}
	/// <summary>
	/// Clears both ends without the property setters and cancels effects; moveList is kept, so
	/// moves already logged are still sent on disable.
	/// </summary>
	public override void onCancel()
    {
        selectedNation = null;
        toNation = null;

        EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
        EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
        for (int i = 0; i < gameViewController.RegroupConectors.Length; i++)
        {
            EffectManager.instance.RemoveEffect(FADE_EFFECT_KEY + i, true);

        }
        UpdateUserInterface();
    }
    
    /// <summary>
    /// Redraws the regroup panel in the active player's colour, and manages the glows and button
    /// states from selectedNation, toNation and moveList.
    /// </summary>
    public override void UpdateUserInterface()
	{
        gameViewController.StatusButton.gameObject.SetActive(true);

        // Colour the circles and lines.
        foreach (Image i in gameViewController.RegroupFromCountryColorImgs)
        {
            i.color = ColorManager.getColor(gameViewController.Game.GetActivePlayer().colorId);
        }

        foreach (Image i in gameViewController.RegroupToCountryColorImgs)
        {
            i.color = ColorManager.getColor(gameViewController.Game.GetActivePlayer().colorId);
        }
	
		gameViewController.StatusLabel.text = Localization.Instance.Localize("FinishFortify");
		
		gameViewController.ataque.SetActive(false);
		gameViewController.incorporacion.SetActive(false);
        // Clean the neighbour glows.
        ClearNeighborGlows();
        
        if(selectedNation != null)
		{
			// On first open, the panel uses the same mirrored-x jump and slide-back used by the
			// reinforcement banner.
			if(gameViewController.reagrupe.activeInHierarchy == false)
			{
				if( 0 < gameViewController.reagrupe.transform.position.x)
				{
					gameViewController.reagrupe.transform.position = new Vector3( -gameViewController.reagrupe.transform.position.x, gameViewController.reagrupe.transform.position.y, gameViewController.reagrupe.transform.position.z);
				}
				gameViewController.reagrupe.SetActive(true);

                EffectManager.instance.AddEffect(TRANSLATE_EFFECT_KEY, new TranslateEffect( 0.5f, new Vector3( -gameViewController.reagrupe.transform.position.x, gameViewController.reagrupe.transform.position.y, gameViewController.reagrupe.transform.position.z), gameViewController.reagrupe.transform));
				gameViewController.RegroupFromCountry.text = Localization.Instance.Localize(selectedNation.localizationKey);
			}
			
			// Available units equal troops minus the net troops sent out, minus one kept behind if
			// nothing arrived this round; for example 5 troops with 2 sent and none received gives
			// 2.
			gameViewController.RegroupFromCountryTroops.text = selectedNation.gameObject.GetComponentInChildren<TextMesh>().text;
			// One troop stays in the country when no troops were received this round.
			gameViewController.RegroupAvailableUnits.text = (selectedNation.troops - GetTroopsTransfered(selectedNation) - (selectedNation.numberOfTroopsReceivedThisRound == 0 ? 1 : 0)).ToString();
			
			
			if(selectedNationGlow != null)
			{
				GameObject.Destroy(selectedNationGlow);
			}
			selectedNationGlow = Glow.CreateGlowFor(selectedNation);
			
			// The neighbour glows are cleared at the start of every refresh, so they are rebuilt
			// whenever no target is set and vanish once one is.
			if(toNation == null && neighborNationsGlow.Count == 0)
			{
				foreach(Nation n in selectedNation.connections)
				{
					// Only neighbours with the same owner as the source get a glow.
					if(n.Owner == selectedNation.Owner)
                    {
                        neighborNationsGlow.Add(DarkDimGlow.CreateGlowFor(n));
					}
				}
			}
		}
		else
			gameViewController.reagrupe.SetActive(false);
		
		// The target glow is always destroyed, and rebuilt below only while a target is set.
		if(toNationGlow != null)
		{
			GameObject.Destroy(toNationGlow);
		}
		
		if(toNation != null)
		{
			toNationGlow = DarkDimGlow.CreateGlowFor(toNation);
			gameViewController.RegroupToCountry.text = Localization.Instance.Localize(toNation.localizationKey);
			gameViewController.RegroupToCountryTroops.text = toNation.gameObject.GetComponentInChildren<TextMesh>().text;
			
			if(gameViewController.RegroupToCountryGO.activeInHierarchy == false)
			{
				gameViewController.RegroupToCountryGO.SetActive(true);

				// The image effect is not compatible with the old bar, resulting in a huge banner.
				if(PlayerPrefs.GetInt("showOldGUI") == 0)
				{
					gameViewController.RegroupToCountryGO.GetComponent<RectTransform>().sizeDelta = new Vector2(535, gameViewController.RegroupToCountryGO.GetComponent<RectTransform>().sizeDelta.y);
					
					// Widens the target panel from 535 to 1300, then fades each connector image in
					// from alpha 0.
					EffectManager.instance.AddEffect(WIDEN_EFFECT_KEY, new WidenEffect( 1300, 0.5f, gameViewController.RegroupToCountryGO.GetComponent<RectTransform>(), delegate()
					{

						for(int i = 0; i < gameViewController.RegroupConectors.Length; i++)
						{
							Image img = gameViewController.RegroupConectors[i];
							img.gameObject.SetActive(true);
							#region ===== Fade current Renderer =====
							img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
							EffectManager.instance.AddEffect(FADE_EFFECT_KEY + i, new FadeEffect(1.0f, 0.5f, img, null));
							#endregion
						}
					} ));
				}
			}

		}
		else
		{
			gameViewController.RegroupToCountryGO.SetActive(false);
			gameViewController.RegroupToCountryTroops.text = string.Empty;
			gameViewController.RegroupToCountry.text = string.Empty;
			
			foreach(Image img in gameViewController.RegroupConectors)
				img.gameObject.SetActive(false);
		}

		if(selectedNation != null && toNation != null)
		{
			gameViewController.RegroupOk.SetActive(true);
			
			// Example: 3 troops, 3 sent and none received gives 0, so Plus is disabled and the
			// loop below logs one -1 node, which lowers the net sent to 2.
			int remainingTroops = selectedNation.troops - GetTroopsTransfered(selectedNation) + (selectedNation.numberOfTroopsReceivedThisRound > 0 ? 1 : 0);
			if(remainingTroops <= 1)
			{
				gameViewController.RegroupPlus.interactable = false;
				
				if(remainingTroops < 1)
				{
					// If the source would drop below one troop, moves to the target are undone;
					// at -1 remaining, two are.
					for(int i = 0; i < -remainingTroops + 1; i++)
					{
						RemoveTroop(selectedNation, toNation);
						TextMesh sourceNationTroops = selectedNation.gameObject.GetComponentInChildren<TextMesh>();
						sourceNationTroops.text = (int.Parse(sourceNationTroops.text) + 1).ToString();
						TextMesh destinationNationTroops = toNation.gameObject.GetComponentInChildren<TextMesh>();
						destinationNationTroops.text = (int.Parse(destinationNationTroops.text) - 1).ToString();
					}
				}
			}
			else
			{
				gameViewController.RegroupPlus.interactable = true;
			}
			
			// Minus is off when nothing net has moved along this pair or the target's label reads
			// "1".
			if(GetTroopsTransfered(selectedNation, toNation) == 0 || toNation.gameObject.GetComponentInChildren<TextMesh>().text == "1")
			{
				gameViewController.RegroupMinus.interactable = false;
				
			}
			else
			{
				gameViewController.RegroupMinus.interactable = true;
			}
		}
		else
		{
			gameViewController.RegroupOk.SetActive(false);
			gameViewController.RegroupPlus.interactable = false;
			gameViewController.RegroupMinus.interactable = false;
		}
	}
	
	/// <summary>
	/// Destroys every neighbour glow and empties the list.
	/// </summary>
	private void ClearNeighborGlows()
	{
		if(neighborNationsGlow.Count != 0)
		{
			foreach(GameObject g in neighborNationsGlow)
			{
				GameObject.Destroy(g);
			}
			neighborNationsGlow.Clear();
		}
	}
	
	/// <summary>
	/// Net troops sent out of n to all targets, with -1 nodes subtracting; nodes +1, +1, -1 from n
	/// give 1. Incoming nodes are not counted.
	/// </summary>
	public int GetTroopsTransfered(Nation n)
	{
		int result = 0;
		foreach(moveNode node in moveList)
		{
			if(node.from == n)
			{
				result += node.troops;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Net troops logged along one source–target pair only.
	/// </summary>
	public int GetTroopsTransfered(Nation from, Nation to)
	{
		int result = 0;
		
		foreach(moveNode node in moveList)
		{
			if(node.from == from && node.to == to)
			{
				result += node.troops;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// One logged step: troops is +1 for a transfer or -1 for an undo.
	/// </summary>
	public class moveNode
	{
		public Nation from;
		public Nation to;
		public int troops;
		
		public moveNode(Nation from, Nation to, int troops)
		{
			this.from = from;
			this.to = to;
			this.troops = troops;
		}
	}
}
