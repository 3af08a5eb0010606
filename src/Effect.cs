/*
 * Base for timed effects run by EffectManager. InnerEffectUpdate applies one step; once IsFinished
 * holds, it calls the optional callback and then EffectFinished, which by default removes the
 * effect by key.
 */
using UnityEngine;

//Semi Public interface that all effects must implement
public abstract class Effect {
  public string key;
  protected System.Action finishedCallback;

  public abstract void EffectUpdate(float deltaTime);
  public abstract bool IsFinished();

  protected Effect(System.Action finishedCallback = null) {
    this.finishedCallback = finishedCallback;
  }

  public virtual void EffectStart() { }

  public virtual void EffectReset() { }

  public virtual void EffectTerminate() { }

  public void InnerEffectUpdate(float deltaTime) {
    EffectUpdate(deltaTime);
    if (!IsFinished()) {
      return;
    }

    if (finishedCallback != null) {
      finishedCallback();
    }
    // Removal without reset makes EffectManager call EffectTerminate, which snaps to the final
    // state.
    EffectFinished();
  }

  public virtual void EffectFinished() {
    EffectManager.instance.RemoveEffect(this);
  }

}
