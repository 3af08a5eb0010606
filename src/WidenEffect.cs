/*
 * Grows or shrinks a RectTransform's sizeDelta width linearly to a target over a duration and
 * keeps the height, stepping and clamping as the other effects do.
 */
using UnityEngine;

public class WidenEffect : Effect {
  protected float objetiveWidth;
  protected float initialWidth;
  protected float effectDuration;
  protected RectTransform objetive;
  protected float widthAditionPerSecond;

  public WidenEffect(float objetiveWidth, float effectDuration, RectTransform objetive, System.Action finishedCallback = null) : base(finishedCallback) {
    this.objetiveWidth = objetiveWidth;
    initialWidth = objetive.sizeDelta.x;
    this.effectDuration = effectDuration;
    this.objetive = objetive;
    // Example: 535 to 1300 over 0.5 s gives 1530 per second, or 30.6 per 0.02 s step.
    this.widthAditionPerSecond = (objetiveWidth - objetive.sizeDelta.x) / this.effectDuration;
  }

  public override void EffectUpdate(float deltaTime) {
    float actualWidth = objetive.sizeDelta.x;
    actualWidth += widthAditionPerSecond * deltaTime;
    // Clamping after the step lands the width exactly on the target, so IsFinished's test can
    // pass.
    actualWidth = widthAditionPerSecond < 0 ? (actualWidth <= objetiveWidth ? objetiveWidth : actualWidth) : (objetiveWidth <= actualWidth ? objetiveWidth : actualWidth);
    objetive.sizeDelta = new Vector2(actualWidth, objetive.sizeDelta.y);
  }

  public override bool IsFinished() {
    return System.Math.Abs(objetive.sizeDelta.x - objetiveWidth) < 0.001f;
  }

  /// <summary>
  /// Reset and terminate change only the width, setting it to the width at construction or to the
  /// target.
  /// </summary>
  public override void EffectReset() {
    objetive.sizeDelta = new Vector2(initialWidth, objetive.sizeDelta.y);
  }

  public override void EffectTerminate() {
    objetive.sizeDelta = new Vector2(objetiveWidth, objetive.sizeDelta.y);
  }
}
