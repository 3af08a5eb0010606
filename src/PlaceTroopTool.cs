/*
 * Lets the local player spread reinforcements over nations they own. Taps select a nation, and
 * plus and minus move troops between the player's reinforcement pool and a pending count for each
 * nation, with the result previewed on the nation labels. UpdateUserInterface shows the placement
 * panel and sets which buttons work. doAction queues the pending counts as one action; Ok closes
 * the panel and ends the phase, and disabling restores the labels and clears the state.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceTroopTool : LocalPlayerTool {
  protected const string TRANSLATE_EFFECT_KEY = "PLACE_TROOP_TOOL_TRANSLATE_EFFECT_KEY";
  protected const string WIDEN_EFFECT_KEY = "PLACE_TROOP_TOOL_WIDEN_EFFECT_KEY";

  public Nation selectedNation;
  public GameObject selectedNationGlow;
  /// <summary>
  /// Holds the troops placed this phase for each nation, not yet applied to the nation itself;
  /// there is one entry for each nation tapped since the tool was enabled.
  /// </summary>
  private Dictionary<Nation, int> placedTroops;

  private void Awake(){
    placedTroops = new Dictionary<Nation, int>();
  }

  public override void OnTap(Nation nation){
    // Only nations owned by the local player can be selected; any other tap plays the error sound.
    if(nation != null && nation.Owner == localPlayer){
      if(selectedNation != null){
        Destroy(selectedNationGlow);
      }

      selectedNation = nation;
      selectedNationGlow = Glow.CreateGlowFor(selectedNation);

      // A repeated tap keeps the count already placed on that nation.
      if(!placedTroops.ContainsKey(nation)){
        placedTroops.Add(nation, 0);
      }

      UpdateUserInterface();
    }else{
      AudioManager.instance.PlaySfx("error");
    }
  }

  public override void OnDisable(){
    // Labels held previews of troops plus pending placements; they go back to the actual counts.
    foreach(Nation n in placedTroops.Keys){
      n.gameObject.GetComponentInChildren<TextMesh>().text = n.troops.ToString();
    }

    base.OnDisable();

    if(selectedNationGlow != null){
      Destroy(selectedNationGlow);
    }
    selectedNation = null;
    placedTroops.Clear();
  }

  public override void SubtractTroop(){
    int amount;
    placedTroops.TryGetValue(selectedNation, out amount);

    if(amount == 0){
      return;
    }

    // Each removed troop goes back to the reinforcement pool. Example: 3 troops with 2 placed show
    // 5, then 4.
    placedTroops[selectedNation]--;
    localPlayer.Reinforcements ++;
	AudioManager.instance.PlaySfx ("snd_click");
    selectedNation.gameObject.GetComponentInChildren<TextMesh>().text = (selectedNation.Troops + placedTroops[selectedNation]).ToString();
    UpdateUserInterface();
  }

  public override void AddTroop(){
    if(localPlayer.Reinforcements == 0){
      return;
    }

    // The entry exists because only a tapped nation can be selected, and plus is off while nothing
    // is selected.
    placedTroops[selectedNation]++;
    localPlayer.Reinforcements --;
	AudioManager.instance.PlaySfx ("snd_click");
    selectedNation.gameObject.GetComponentInChildren<TextMesh>().text = (selectedNation.Troops + placedTroops[selectedNation]).ToString();
    UpdateUserInterface();
  }

  public override void UpdateUserInterface(){
    gameViewController.StatusButton.gameObject.SetActive(false);
    gameViewController.currentPlayerSelectedNationTroopsToAdd.text = (selectedNation == null) ? "-" : selectedNation.gameObject.GetComponentInChildren<TextMesh>().text;
    gameViewController.StatusLabel.text = Localization.Instance.Localize("FinishPlacingTroops");

    // If the panel is already shown, a selection widens the country banner to 1115. Otherwise the
    // panel is opened, its banner is set to width 535, and it slides in from the mirrored x, as
    // MoveTroopTool does.
    if (gameViewController.incorporacion.activeInHierarchy) {
      if (selectedNation != null) {
        EffectManager.instance.AddEffect(
          WIDEN_EFFECT_KEY,
          new WidenEffect(
            1115, 
            0.5f, 
            gameViewController.countryBanner.GetComponent<RectTransform>()
          )
        );
      }
    } else {
      gameViewController.incorporacion.SetActive(true);
      gameViewController.continentBanner.gameObject.SetActive(false);
      gameViewController.countryBanner.GetComponent<RectTransform>().sizeDelta = 
        new Vector2(
          535, 
          gameViewController.countryBanner.GetComponent<RectTransform>().sizeDelta.y
        );

      if (0 < gameViewController.incorporacion.transform.position.x) {
        gameViewController.incorporacion.transform.position = new Vector3(-gameViewController.incorporacion.transform.position.x, 
                                                                    gameViewController.incorporacion.transform.position.y, 
                                                                    gameViewController.incorporacion.transform.position.z);
      }

      EffectManager.instance.AddEffect(
        TRANSLATE_EFFECT_KEY,
        new TranslateEffect(
          0.5f, 
          new Vector3(-gameViewController.incorporacion.transform.position.x, 
                      gameViewController.incorporacion.transform.position.y, 
                      gameViewController.incorporacion.transform.position.z), 
          gameViewController.incorporacion.transform
        )
      );
    }
    gameViewController.ataque.SetActive(false);    
    gameViewController.reagrupe.SetActive(false);

    // Minus works only when the selected nation has at least one placed troop.
    if(selectedNation != null && placedTroops.ContainsKey(selectedNation)){
      if(placedTroops[selectedNation] == 0){
        gameViewController.Minus.interactable = false;
      }else{
        gameViewController.Minus.interactable = true;
      }
    }else{
      gameViewController.Minus.interactable = false;
    }

    gameViewController.AvailableUnits.text = localPlayer.Reinforcements.ToString();

    if (localPlayer.Reinforcements > 0){
      gameViewController.Plus.interactable = true;
    }else{
      gameViewController.Plus.interactable = false;
    }

    if(selectedNation != null){
      gameViewController.AddToCountry.text = Localization.Instance.Localize(selectedNation.localizationKey);
    }else{
      gameViewController.AddToCountry.text = " ";
      gameViewController.Minus.interactable = false;
      gameViewController.Plus.interactable = false;
    }

    List<Continent> ownedContinents = localPlayer.GetOwnedContinents();
    // With all reinforcements placed, Ok appears only when the player owns at least one continent
    // and the first attack round has been reached; otherwise the status button appears instead.
    // Both stay hidden while reinforcements remain.
    if (localPlayer.Reinforcements == 0 && ownedContinents.Count > 0 && Game.Instance.RoundNumber >= (int)RoundType.FIRST_ATTACK_ROUND)
      gameViewController.okButton.SetActive (true);
    else
      gameViewController.okButton.SetActive (false);
    //  formato de "cumplo objetivo" cuando el player acabó de poner mis troops y no me quedan refuerzos
    if (localPlayer.Reinforcements == 0 && (ownedContinents.Count == 0 || Game.Instance.RoundNumber < (int)RoundType.FIRST_ATTACK_ROUND)) {
      gameViewController.StatusButton.gameObject.SetActive (true);
    } else {
      gameViewController.StatusButton.gameObject.SetActive (false);
    }
  }

  public override void Ok(){
    if(selectedNationGlow != null){
      Destroy(selectedNationGlow);
    }
    // Removal with reset returns the panel to its start position and the banner to its start
    // width.
    RemoveEffects();
    gameViewController.incorporacion.SetActive(false);
    GameViewController.Instance.EndPhase();
  }

  protected void RemoveEffects() {
    EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
    EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
  }

  public override void doAction() {
    // The whole pending map goes into one action for the local player; unlike Ok, this does not
    // end the phase.
    PlaceTroopAction action = ActionFactory.Instance.CreatePlaceTroopAction(localPlayer, placedTroops);
    localPlayer.AddActionToQueue(action);
    RemoveEffects();
    gameViewController.incorporacion.SetActive(false);
    if (gameViewController.OnlineGame) {
      gameViewController.SendAction(action);
    }
  }
}
