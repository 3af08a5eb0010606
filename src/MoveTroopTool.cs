/*
 * Runs the troop-move step of regrouping between the two nations given to Init. Plus and minus
 * change a pending count and show the result on both nations' labels as a preview.
 * UpdateUserInterface slides in the regroup panel, widens its destination box and fades in the
 * connectors through EffectManager. Disabling the tool restores the labels and commits the move
 * with doAction; Ok undoes the panel effects and ends the phase.
 */
using UnityEngine;

public class MoveTroopTool : LocalPlayerTool {
  /// <summary>
  /// Fixed keys make a repeated AddEffect replace the running effect of the same kind and let Ok
  /// remove them by name. Fade keys get the connector index appended, such as this key followed by
  /// 0.
  /// </summary>
  protected const string TRANSLATE_EFFECT_KEY = "MOVE_TROOP_TOOL_TRANSLATE_EFFECT_KEY";
  protected const string WIDEN_EFFECT_KEY = "MOVE_TROOP_TOOL_WIDEN_EFFECT_KEY";
  protected const string FADE_EFFECT_KEY = "MOVE_TROOP_TOOL_FADE_EFFECT_KEY";

  private Nation fromNation;
  private Nation toNation;
  private int amountOfTroopsToMove;
  private int maxNumberOfTroopsToMove;
  public AudioClip errorAudioClip;

  private GameObject fromNationGlow;

  public int MaxNumberOfTroopsToMove {
    get { return maxNumberOfTroopsToMove; }
    set { maxNumberOfTroopsToMove = value; }
  }

  /// <summary>
  /// Call this before enabling the tool, because OnEnable reads fromNation to build its glow. The
  /// pending count starts at 0 for each new pair.
  /// </summary>
  public void Init(Nation fromNation, Nation toNation, int maxNumberOfTroopsToMove) {
    this.fromNation = fromNation;
    this.toNation = toNation;
    this.maxNumberOfTroopsToMove = maxNumberOfTroopsToMove;
    amountOfTroopsToMove = 0;
  }

  public override void OnEnable(){
    base.OnEnable();
    CreateSelectedNationGlow();
  }

  public override void OnDisable() {
    // Labels showed previews while the count changed; here they go back to the nations' actual
    // troop counts before the move is committed.
    fromNation.gameObject.GetComponentInChildren<TextMesh>().text = fromNation.troops.ToString();
    if (toNation != null) {
      toNation.gameObject.GetComponentInChildren<TextMesh>().text = toNation.troops.ToString();
    }
    base.OnDisable();
    DeleteSelectedNationGlow();
    // Disabling is what commits the move; with a count of 0, doAction does nothing.
    doAction();
  }

  private void CreateSelectedNationGlow(){
    fromNationGlow = Glow.CreateGlowFor(fromNation);
    fromNationGlow.transform.parent = fromNation.transform;
  }

  private void DeleteSelectedNationGlow(){
    Destroy(fromNationGlow);
  }

  public override void OnTap (Nation nation){}
  public override void OnLongPress (Nation nation){}

  public override void doAction(){
    if (amountOfTroopsToMove == 0) {
      return;
    }
	  AudioManager.instance.PlaySfx ("snd_reagrupar");
    Player activePlayer = Game.Instance.GetActivePlayer();
    // The action is queued for the active player, and in an online game the same action is also
    // sent through the view controller.
    MoveTroopAction action = ActionFactory.Instance.CreateMoveTroopAction(activePlayer, fromNation, toNation, amountOfTroopsToMove);
    activePlayer.AddActionToQueue(action);
    if (gameViewController.OnlineGame) {
      gameViewController.SendAction(action);
    }
    UpdateUserInterface();
  }

  public override void SubtractTroop(){
    amountOfTroopsToMove--;
    // There is no bounds check here, because UpdateUserInterface turns off minus at 0 and plus at
    // the maximum. Example: nations with 5 and 2 troops and a count of 1 show 4 and 3.
    fromNation.gameObject.GetComponentInChildren<TextMesh>().text = (fromNation.Troops - amountOfTroopsToMove).ToString();
    toNation.gameObject.GetComponentInChildren<TextMesh>().text = (toNation.Troops + amountOfTroopsToMove).ToString();
    UpdateUserInterface();
  }
  public override void AddTroop(){
    amountOfTroopsToMove++;
    fromNation.gameObject.GetComponentInChildren<TextMesh>().text = (fromNation.Troops - amountOfTroopsToMove).ToString();
    toNation.gameObject.GetComponentInChildren<TextMesh>().text = (toNation.Troops + amountOfTroopsToMove).ToString();
    UpdateUserInterface();
  }
  public override void Ok(){
    EffectManager.instance.RemoveEffect(TRANSLATE_EFFECT_KEY, true);
    EffectManager.instance.RemoveEffect(WIDEN_EFFECT_KEY, true);
    // Removing with reset puts the panel back at its start position, the box at its start width
    // and each connector at its start alpha.
    for (int i = 0; i < gameViewController.RegroupConectors.Length; i++) {
      EffectManager.instance.RemoveEffect(FADE_EFFECT_KEY + i.ToString(), true);
    }
    GameViewController.Instance.EndPhase();
  }
  public override void UpdateUserInterface(){
    gameViewController.RegroupOk.SetActive(true);
    gameViewController.StatusButton.gameObject.SetActive(false);
    gameViewController.ataque.SetActive(false);

    // On the first showing only, the panel is colored for the active player and its connectors
    // stay hidden until the widen finishes. The panel is placed at an x no greater than 0, so the
    // slide goes to the mirrored side.
    if (!gameViewController.reagrupe.activeInHierarchy) {
      foreach (UnityEngine.UI.Image countryImg in gameViewController.RegroupFromCountryColorImgs) {
        countryImg.color = ColorManager.getColor(gameViewController.Game.GetActivePlayer().colorId);
      }

      foreach (UnityEngine.UI.Image countryImg in gameViewController.RegroupToCountryColorImgs) {
        countryImg.color = ColorManager.getColor(gameViewController.Game.GetActivePlayer().colorId);
      }

      foreach (UnityEngine.UI.Image conector in gameViewController.RegroupConectors) {
        conector.gameObject.SetActive(false);
        conector.color = ColorManager.getColor(gameViewController.Game.GetActivePlayer().colorId);
      }

      // Example: a panel at x 400 is moved to -400, then slides back to 400 over 0.5 s.
      if (0 < gameViewController.reagrupe.transform.position.x) {
        gameViewController.reagrupe.transform.position = new Vector3(-gameViewController.reagrupe.transform.position.x, 
                                                                    gameViewController.reagrupe.transform.position.y, 
                                                                    gameViewController.reagrupe.transform.position.z);
      }

      gameViewController.reagrupe.SetActive(true);

      EffectManager.instance.AddEffect(
        TRANSLATE_EFFECT_KEY,
        new TranslateEffect(
          0.5f, 
          new Vector3(-gameViewController.reagrupe.transform.position.x, 
                      gameViewController.reagrupe.transform.position.y, 
                      gameViewController.reagrupe.transform.position.z), 
          gameViewController.reagrupe.transform
        )
      );
    }

    gameViewController.RegroupFromCountry.text = Localization.Instance.Localize(fromNation.localizationKey);
    gameViewController.RegroupFromCountryTroops.text = fromNation.GetComponentInChildren<TextMesh>().text;

    if (toNation != null) {
      gameViewController.RegroupToCountry.text = Localization.Instance.Localize(toNation.localizationKey);
      gameViewController.RegroupToCountryTroops.text = toNation.GetComponentInChildren<TextMesh>().text;
    }

    gameViewController.RegroupFromCountry.text = Localization.Instance.Localize(fromNation.localizationKey);
    if (toNation != null)
      gameViewController.RegroupToCountry.text = Localization.Instance.Localize(toNation.localizationKey);
    // Shows the troops still free to move: with a maximum of 4 and a count of 1, the label reads
    // 3.
    gameViewController.RegroupAvailableUnits.text = (MaxNumberOfTroopsToMove - amountOfTroopsToMove).ToString();

    foreach (UnityEngine.UI.Image countryImg in gameViewController.RegroupToCountryColorImgs) {
      countryImg.color = ColorManager.getColor(gameViewController.Game.GetActivePlayer().colorId);
    }

    if (!gameViewController.RegroupToCountryGO.activeInHierarchy) {
      gameViewController.RegroupToCountryGO.SetActive(true);
      // The box starts at width 535 so that the widen to 1300 can be seen; the callback runs once
      // the widen finishes.
      gameViewController.RegroupToCountryGO.GetComponent<RectTransform>().sizeDelta = 
        new Vector2(
          535, 
          gameViewController.RegroupToCountryGO.GetComponent<RectTransform>().sizeDelta.y
        );
      EffectManager.instance.AddEffect(
        WIDEN_EFFECT_KEY,
        new WidenEffect(
          1300, 
          0.5f, 
          gameViewController.RegroupToCountryGO.GetComponent<RectTransform>(),
          () => {
            for (int i = 0; i < gameViewController.RegroupConectors.Length; i++) {
              UnityEngine.UI.Image conector = gameViewController.RegroupConectors[i];
              conector.gameObject.SetActive(true);
              // Each connector becomes visible at alpha 0, so its fade to 1 starts from
              // transparent.
              conector.color = new Color(conector.color.r, conector.color.g, conector.color.b, 0);
              EffectManager.instance.AddEffect(
                FADE_EFFECT_KEY + i.ToString(), 
                new FadeEffect(1, 0.5f, conector, null) 
              );
            }
          }
        )
      );
    }

    // Without a destination both buttons stay off, since AddTroop and SubtractTroop read toNation.
    if (toNation == null) {
      gameViewController.RegroupMinus.interactable = false;
      gameViewController.RegroupPlus.interactable = false;
    } else {
      gameViewController.RegroupMinus.interactable = !(amountOfTroopsToMove == 0);
      gameViewController.RegroupPlus.interactable = !(amountOfTroopsToMove == maxNumberOfTroopsToMove);
    }
  }

}
