///********************************
///How to add an effect:
///
///Create class with your effect, example: MyEffect (it must inherit from effect class)
///Create instance of your effect, example: new MyEffect(a4, a5 ... an);
///Add the instance to the effect manager: EffectManager.instance.AddEffect(myEffect);
///
///The effects it self can keep their original attributes before being modified
///********************************


using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EffectManager : MonoBehaviour {
  //***************************************************************
  //Singleton setup
  //***************************************************************
  static private EffectManager _instance;
  static public EffectManager instance {
    get {
      if(_instance == null){
        // Falls back to the scene's instance when accessed before Awake has run.
        _instance = GameObject.FindObjectOfType<EffectManager>();
        DontDestroyOnLoad(_instance.gameObject);
      }
      return _instance;
    }
  }

  protected Dictionary<string, Effect> _effects;
  private bool _iterate;
  private int startIterationIndex;
  private bool _started;
  private int _effectsAdded;
  //***************************************************************
  //Unity functions
  //***************************************************************
  void Awake () {
    if (_instance == null) {
      _instance = this;
      DontDestroyOnLoad (this);
      Debug.Log ("Effect manager instance created.");
    } else if (this != _instance){
      Destroy(gameObject);
      Debug.LogError("There is already another instance of effect manager.");
    }
    // The dictionary is created on the surviving instance. A duplicate that is being destroyed
    // resets the survivor's effects.
    instance._effects = new Dictionary<string, Effect> ();
    _iterate = true;
    startIterationIndex = 0;
  }

  void Start(){
    foreach (var effect in _effects) {
      effect.Value.EffectStart();
    }
    // Effects added from now on start as they are added.
    _started = true;
  }

  void FixedUpdate () {
      // Effects are indexed by position through ToArray on every step. If a callback changes the
      // set mid-loop, iteration stops and resumes from the saved index on the next step.
      for (int i = (_effects.Count <= startIterationIndex ? 0 : startIterationIndex); i < _effects.Count; i++) {
        if (_iterate) {
          Effect effect = _effects.ToArray()[i].Value;
          effect.InnerEffectUpdate(Time.fixedDeltaTime);
          // An effect that finished removed itself: the next one now stands at index i.
          if (!_effects.ContainsValue(effect)) i--;
        } else {
          startIterationIndex = i;
          break;
        }
      }

    if (_iterate) {
      startIterationIndex = 0;
    }
  }

  //***************************************************************
  //Public functions
  //***************************************************************
  public Effect AddEffect(Effect effect) {
    // The generated key uses the number of effects added so far, so it never matches a live one.
    // Example: after 3 effects it is "3-FadeEffect".
    effect.key = (_effectsAdded++).ToString() + "-" + effect.GetType().ToString();
    return AddEffect(effect.key, effect);
  }

  public Effect AddEffect(string key, Effect effect) {
    // The flag is cleared while the dictionary changes, so the running FixedUpdate loop breaks and
    // remembers its position.
    _iterate = false;
    effect.key = key; 
    if (_effects.ContainsKey(key)) {
      _effects[key] = effect;
    }else {
      _effects.Add(key, effect);
    }
    if (_started) effect.EffectStart();
    _iterate = true;
    return effect;
  }
  
  public void RemoveEffect(Effect effect, bool shouldReset = false) {
    RemoveEffect(effect.key, shouldReset);
  }

  public void RemoveEffect(string key, bool shouldReset = false) {
    if (_effects.ContainsKey(key)){
      _iterate = false;
      // shouldReset restores the starting state. Otherwise the effect jumps to its finished state
      // before it is removed.
      if (shouldReset) {
        _effects[key].EffectReset();
      } else {
        _effects[key].EffectTerminate();
      }
      _effects.Remove(key);
      _iterate = true;
    }
  }
}
