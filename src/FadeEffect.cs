/*
 * Changes a UI Graphic's alpha linearly to a target over a duration and keeps its red, green and
 * blue; reset and terminate set the starting or the target alpha.
 */
using UnityEngine;

public class FadeEffect : Effect {
  protected float objetiveAlpha;
  protected float initialAlpha;
  protected float effectDuration;
  protected UnityEngine.UI.Graphic objetive;
  protected float alphaAditionPerSecond;

  public FadeEffect(float objetiveAlpha, float effectDuration, UnityEngine.UI.Graphic objetive, System.Action finishedCallback = null) : base(finishedCallback) {
    this.objetiveAlpha = objetiveAlpha;
    initialAlpha = objetive.color.a;
    this.effectDuration = effectDuration;
    this.objetive = objetive;
    // Example: alpha 0 to 1 over 0.5 s gives 2 per second, or 0.04 per 0.02 s step, so about 25
    // steps.
    this.alphaAditionPerSecond = (this.objetiveAlpha - this.objetive.color.a) / this.effectDuration;
  }

  public override void EffectUpdate(float deltaTime) {
    float actualAlpha = objetive.color.a;
    actualAlpha += alphaAditionPerSecond * deltaTime;
    // The clamp comes after the step and sits on the side the rate moves toward, so the alpha
    // never passes the target.
    actualAlpha = alphaAditionPerSecond < 0 ? (actualAlpha <= objetiveAlpha ? objetiveAlpha : actualAlpha) : (objetiveAlpha <= actualAlpha ? objetiveAlpha : actualAlpha);
    objetive.color = new Color(objetive.color.r, objetive.color.g, objetive.color.b, actualAlpha);
  }

  public override bool IsFinished() {
    return System.Math.Abs(objetive.color.a - objetiveAlpha) < 0.001f;
  }

  public override void EffectReset() {
    objetive.color = new Color(objetive.color.r, objetive.color.g, objetive.color.b, initialAlpha);
  }

  public override void EffectTerminate() {
    objetive.color = new Color(objetive.color.r, objetive.color.g, objetive.color.b, objetiveAlpha);
  }
}
