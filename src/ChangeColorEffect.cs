/*
 * Moves a SpriteRenderer's color toward a target color over a set duration. The constructor keeps
 * the starting color and computes one per-second rate each for red, green, blue and alpha. Each
 * EffectUpdate moves every channel by its rate times the step and holds it at the target.
 * IsFinished reports true once all four channels are within 0.01 of the target.
 */
using UnityEngine;

public class ChangeColorEffect : Effect {
  protected float effectDuration;
  protected Color objetiveColor;
  protected Color initialColor;
  protected SpriteRenderer renderer;

  protected float redPigmentationAditionPerSecond;
  protected float greenPigmentationAditionPerSecond;
  protected float bluePigmentationAditionPerSecond;
  protected float alphaAditionPerSecond;

  public ChangeColorEffect(float effectDuration, Color objetiveColor, GameObject objetive, System.Action finishedCallback = null) : base(finishedCallback) {
    this.effectDuration = effectDuration;
    this.objetiveColor = objetiveColor;
    this.renderer = objetive.GetComponent<SpriteRenderer>();
    initialColor = renderer.color;
    CalculateDifference();
  }

  /// <summary>
  /// Rates come from the renderer's color at call time, so calling this again restarts the timing
  /// from the present color. Example: alpha 1 to 0 over 0.5 s gives -2 per second, or 0.04 per 0.02
  /// s step.
  /// </summary>
  public virtual void CalculateDifference() {
    float redDifference = objetiveColor.r - renderer.color.r;
    float greenDifference = objetiveColor.g - renderer.color.g;
    float blueDifference = objetiveColor.b - renderer.color.b;
    float alphaDifference = objetiveColor.a - renderer.color.a;

    redPigmentationAditionPerSecond = redDifference / effectDuration;
    greenPigmentationAditionPerSecond = greenDifference / effectDuration;
    bluePigmentationAditionPerSecond = blueDifference / effectDuration;
    alphaAditionPerSecond = alphaDifference / effectDuration;
  }

  public override void EffectUpdate(float deltaTime) {
    Color actualColor = renderer.color;
    actualColor.r = AddPigmentation(redPigmentationAditionPerSecond, actualColor.r, objetiveColor.r, deltaTime);
    actualColor.g = AddPigmentation(greenPigmentationAditionPerSecond, actualColor.g, objetiveColor.g, deltaTime);
    actualColor.b = AddPigmentation(bluePigmentationAditionPerSecond, actualColor.b, objetiveColor.b, deltaTime);
    actualColor.a = AddPigmentation(alphaAditionPerSecond, actualColor.a, objetiveColor.a, deltaTime);
    renderer.color = actualColor;
  }

  protected virtual float AddPigmentation(float adition, float actual, float objetive, float deltaTime) {
    // The test runs on the value before the step, so a step that passes the target is set back to
    // it on the next update. A rate under 0.01 per second sets the channel to the target at once.
    if ((adition < 0 && actual <= objetive) ||
        (0 < adition && objetive <= actual) ||
        System.Math.Abs(adition) < 0.01f) {
    return objetive;
    }
    return actual + adition * deltaTime;
  }

  public override bool IsFinished() {
    return System.Math.Abs(renderer.color.r - objetiveColor.r) < 0.01f &&
           System.Math.Abs(renderer.color.g - objetiveColor.g) < 0.01f &&
           System.Math.Abs(renderer.color.b - objetiveColor.b) < 0.01f &&
           System.Math.Abs(renderer.color.a - objetiveColor.a) < 0.01f;
  }

  public override void EffectReset() {
    renderer.color = initialColor;
  }

  public override void EffectTerminate() {
    renderer.color = objetiveColor;
  }
}
