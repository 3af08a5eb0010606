/*
 * Drives the local player's attack step. A tap picks a source nation that the player owns, that
 * holds more than one troop and that borders an enemy; a second tap picks a connected nation the
 * player doesn't own as the target. doAction then queues an attack from the source to the target.
 * Setting SelectedNation puts a glow on every differently owned neighbour, and setting
 * NationToAttack swaps those glows for a single glow on the target; both setters refresh the panel
 * through UpdateUserInterface. The panel's slide and widen animations run as keyed EffectManager
 * effects, so RemoveEffects can cancel them whenever the selection resets.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackNationTool : LocalPlayerTool {

    /// <summary>
    /// Keys under which the panel slide and widen effects are registered, so RemoveEffects cancels
    /// exactly these two effects and no others.
    /// </summary>
    protected const string TRANSLATE_EFFECT_KEY = "ATTACK_NATION_TOOL_TRANSLATE_EFFECT_KEY";
    protected const string WIDEN_EFFECT_KEY = "ATTACK_NATION_TOOL_WIDEN_EFFECT_KEY";

	private Nation selectedNation;
	public Nation nationToAttack;
	/// <summary>
	/// Glows on each neighbour of the selected nation that has a different owner.
	/// CreateSelectedNationGlow fills this list and DeleteSelectedNationGlow empties it.
	/// </summary>
	public List <GameObject> targetNationsGlows;
	/// <summary>
	/// Glow on the current target. The old glow is destroyed before a new one is made, so at most
	/// one is alive.
	/// </summary>
	public GameObject targetGlow;
	private GameObject selectedNationGlow;

	public Nation SelectedNation {
		get{
			return selectedNation;
		}
		set{
			Nation oldSelectedNation = selectedNation;
			selectedNation = value;

			// The old neighbour glows are cleared only when the value actually changes. The
			// non-null check below runs on every assignment.
			if(selectedNation != oldSelectedNation){
				DeleteSelectedNationGlow();
			}
			
			if (selectedNation != null){
				CreateSelectedNationGlow();
			}
			UpdateUserInterface ();
		}
	}

	public Nation NationToAttack {
		get{
			return nationToAttack;
		}
		set{
			nationToAttack = value;
			if(targetGlow!=null)
				Destroy(targetGlow);
			targetGlow = Glow.CreateGlowFor(nationToAttack);
			UpdateUserInterface ();
		}
	}

	void Awake ()
	{
		// The list is created in Awake so that it exists before OnEnable or any tap touches it.
		targetNationsGlows = new List<GameObject>();
	}
	
	public override void OnEnable(){
        base.OnEnable();
        // Both fields are cleared directly rather than through the setters, so no glow is created
        // or removed and the panel is not refreshed here.
        selectedNation = null;
		nationToAttack = null;
        RemoveEffects();
	}

	public override void OnDisable(){
        base.OnDisable();
        // Both kinds of glow are destroyed when the tool switches off, so no highlight stays
        // visible under another tool.
        DeleteSelectedNationGlow();
		if (targetGlow != null) {
			Destroy(targetGlow);
		}
	}

	void CreateSelectedNationGlow(){
		// Only neighbours with a different owner get a glow. For example, a nation with four
		// connections, one of them the player's own, gets three glows.
		foreach (Nation nation in selectedNation.connections) {
			if(nation.Owner != selectedNation.Owner){
				targetNationsGlows.Add(Glow.CreateGlowFor(nation));
			}
		}
	}

	void DeleteSelectedNationGlow(){
		foreach(GameObject glow in targetNationsGlows){
			Destroy(glow);
		}
		targetNationsGlows.Clear();
	}
	
	/// <summary>
	/// A null tap only cancels effects. If both source and target are set, the tap resets
	/// everything. With no source, the tap tries to pick one. Otherwise an enemy neighbour becomes
	/// the target, the source itself deselects, and another own nation with more than one troop
	/// restarts the selection from that nation.
	/// </summary>
	public override void OnTap(Nation nation){
		
        if (nation == null)
        {
            RemoveEffects();
            return;
		}
		
		// Once both ends are chosen, any tap clears both, so a new attack always starts over from
		// a source.
		if(SelectedNation != null && NationToAttack != null)
		{
			RemoveEffects();
			SelectedNation = null;
			NationToAttack = null;
			return;
		}
		
		// Each failed check (ownership, more than one troop, an enemy connection) plays the error
		// sound and leaves the selection empty.
		if(selectedNation == null){
			if(nation.Owner == localPlayer){
				if (nation.Troops > 1) {

					if(nation.HasEnemyConnection()){
						SelectedNation = nation;
						UpdateUserInterface ();
					}else{
						AudioManager.instance.PlaySfx("error");
					}
					
				}else{
					AudioManager.instance.PlaySfx("error");
				}
			}else{
				AudioManager.instance.PlaySfx("error");
			}
			// Returns in every branch so that the same tap can't also become a target.
			return;
		}
		
		// Unowned nations count as targets just like other players' nations. The connection check
		// limits targets to direct neighbours of the source.
		if (nation.Owner == null || nation.Owner != localPlayer){
			if(selectedNation.IsConnectedTo(nation)){
				NationToAttack = nation;
			}else{
				AudioManager.instance.PlaySfx("error");
			}
		} else if(nation == selectedNation) {
			RemoveEffects();
			SelectedNation = null;
			NationToAttack = null;
		} else if(nation.Owner == localPlayer && nation.Troops > 1) {
            RemoveEffects();
            SelectedNation = null;
			nationToAttack = null;
			OnTap (nation);
		}
	}

    protected void RemoveEffects()
    {
        EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
        EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
    }

	public override void doAction(){

		// Does nothing unless both ends are chosen.
		if (selectedNation == null || nationToAttack == null)
			return;

        // The attack goes to the local queue and, in online games, is also sent so the other side
        // applies the same attack.
        AttackAction action = ActionFactory.Instance.CreateAttackAction(localPlayer,selectedNation,nationToAttack);
		localPlayer.AddActionToQueue (action);

		if(gameViewController.OnlineGame){
			gameViewController.SendAction (action);
		}

        RemoveEffects();
		
		// Hides the attack panel and marks the turn as having an attack. The two selections stay
		// set.
		gameViewController.ataque.SetActive(false);
		localPlayer.attackedThisTurn = true;
	}
	
	public override void OnLongPress(Nation nation){
		// A long press acts like a tap, except that when a source is chosen, a long press on an
		// own nation is ignored. So a long press can't deselect or switch the source.
		if(selectedNation == null || nation.Owner != localPlayer){
			OnTap(nation);
		}
	}
	
	/// <summary>
	/// Rebuilds the panel from the two selections: first the source half, then the target half.
	/// Whenever either selection is missing, the target half, the attack button and the target glow
	/// are cleared.
	/// </summary>
	public override void UpdateUserInterface ()
	{
		gameViewController.StatusButton.gameObject.SetActive (true);
		gameViewController.incorporacion.SetActive (false);
		gameViewController.reagrupe.SetActive (false);
		gameViewController.cancelButton.gameObject.SetActive (false);
		
		gameViewController.attackButtonText.text = Localization.Instance.Localize ("AttackMayus");
		gameViewController.StatusLabel.text = Localization.Instance.Localize ("FinishAttacking");

        if (selectedNation == null) {
			gameViewController.ataque.SetActive (false);
			gameViewController.AttackFromCountryGO.SetActive (false);
			gameViewController.AttackFromCountryTroops.text = string.Empty;
			gameViewController.AttackFromCountry.text  = string.Empty;
		} else {


            // The slide-in only starts while the panel is hidden and no target is set. The panel
            // is mirrored to negative x and then translated to positive x over 0.5 seconds. For
            // example, x=300 jumps to -300 and moves back to 300, and x=-300 moves straight to
            // 300.
            if (!gameViewController.ataque.activeInHierarchy && nationToAttack == null)
            {
                gameViewController.AttackToCountryGO.SetActive(false);

                if (0 < gameViewController.ataque.transform.position.x)
                {
                    gameViewController.ataque.transform.position = new Vector3(-gameViewController.ataque.transform.position.x, gameViewController.ataque.transform.position.y, gameViewController.ataque.transform.position.z);
                }

                EffectManager.instance.AddEffect(TRANSLATE_EFFECT_KEY, new TranslateEffect(0.5f, new Vector3(-gameViewController.ataque.transform.position.x,
                                                                               gameViewController.ataque.transform.position.y,
                                                                               gameViewController.ataque.transform.position.z), gameViewController.ataque.transform));
			}
			gameViewController.ataque.SetActive (true);
			gameViewController.AttackFromCountryTroops.text = selectedNation.troops.ToString();
			gameViewController.AttackFromCountry.text = Localization.Instance.Localize (selectedNation.localizationKey);

			gameViewController.AttackFromCountryGO.SetActive (true);
		}


        if (nationToAttack != null){

            // The target half is set up only the first time it appears. When the "showOldGUI"
            // preference is 0, its width is set to 535 and then handed to a WidenEffect with 1300
            // and 0.5f.
            if(!gameViewController.AttackToCountryGO.activeInHierarchy){

                gameViewController.AttackToCountryGO.SetActive(true);
				if(PlayerPrefs.GetInt("showOldGUI") == 0) {
					gameViewController.AttackToCountryGO.GetComponent<RectTransform> ().sizeDelta = new Vector2 (535, gameViewController.AttackToCountryGO.GetComponent<RectTransform> ().sizeDelta.y);
					EffectManager.instance.AddEffect (WIDEN_EFFECT_KEY, new WidenEffect (1300, 0.5f, gameViewController.AttackToCountryGO.GetComponent<RectTransform> ()));
				}
            }

            gameViewController.AttackToCountryTroops.text = nationToAttack.troops.ToString();
			gameViewController.AttackToCountry.text = Localization.Instance.Localize(nationToAttack.localizationKey);

			gameViewController.ToContinent = Localization.Instance.Localize(nationToAttack.continent.localizationKey);



			gameViewController.AttackToCountryRing.color = Color.white;
			// Owner colours are applied only to an owned target. An unowned target keeps the
			// transparent colours that the reset below leaves.
			if(nationToAttack.Owner != null){
				foreach(UnityEngine.UI.Image attackToCountryColorImg in gameViewController.AttackToCountryColorImgs){
					attackToCountryColorImg.color = ColorManager.getColor(nationToAttack.Owner.colorId);			
				}
			}
            gameViewController.attackButton.gameObject.SetActive(true);
			// Once a target is chosen, the neighbour glows go away, so only the target glow
			// remains.
			if(targetNationsGlows.Count != 0){
				DeleteSelectedNationGlow();
			}
		} else {
			if(targetGlow != null)
				Destroy(targetGlow);
		}

        if (nationToAttack == null || selectedNation == null) {
			gameViewController.AttackToCountryTroops.text = string.Empty;
			gameViewController.AttackToCountryRing.color = new Color (0,0,0,0);
			foreach(UnityEngine.UI.Image  attackToCountryColorImg in gameViewController.AttackToCountryColorImgs){
				attackToCountryColorImg.color = new Color (0, 0, 0, 0);			
			}
			gameViewController.AttackToCountry.text = string.Empty;

			gameViewController.attackButton.gameObject.SetActive(false);
			if(targetGlow != null)
			{
				GameObject.Destroy(targetGlow);
			}
		}
		// A target that shares the source's owner keeps no glow.
		if(nationToAttack != null && selectedNation != null && nationToAttack.Owner == selectedNation.Owner)
		{
			if(targetGlow != null)
				Destroy(targetGlow);
		}
	}
}
