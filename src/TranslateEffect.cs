/*
 * Moves a Transform's world position in a straight line to a target over a duration. Speeds for
 * each axis are fixed from the position at construction. Each update adds speed times step on
 * every axis and clamps each axis at its target, and IsFinished needs all three axes within 0.001.
 */
using UnityEngine;

public class TranslateEffect : Effect {
  protected float effectDuration;
  protected Vector3 positionObjetive;
  protected Vector3 initialPosition;
  protected Transform objetive;

  protected float xAditionPerSecond;
  protected float yAditionPerSecond;
  protected float zAditionPerSecond;

  public TranslateEffect(float effectDuration, Vector3 positionObjetive, Transform objetive, System.Action finishedCallback = null) : base(finishedCallback) {
    this.effectDuration = effectDuration;
    this.positionObjetive = positionObjetive;
    // Kept so that EffectReset can put the object back where it started.
    this.initialPosition = objetive.position;
    this.objetive = objetive;
    CalculateDifferences();
  }

  protected void CalculateDifferences() {
    float xDifference = (positionObjetive.x - objetive.position.x);
    float yDifference = (positionObjetive.y - objetive.position.y);
    float zDifference = (positionObjetive.z - objetive.position.z);
    // Example: x from -400 to 400 over 0.5 s gives 1600 per second, or 32 per 0.02 s step; an axis
    // already at its target gets speed 0 and stays there.
    this.xAditionPerSecond = xDifference / effectDuration;
    this.yAditionPerSecond = yDifference / effectDuration;
    this.zAditionPerSecond = zDifference / effectDuration;
  }

  public override void EffectUpdate(float deltaTime) {
    float x = objetive.position.x + xAditionPerSecond * deltaTime;
    // The branch is chosen by the sign of the speed, so the clamp is always on the side being
    // approached.
    x = xAditionPerSecond < 0 ? (x <= positionObjetive.x ? positionObjetive.x : x) : (positionObjetive.x < x ? positionObjetive.x : x);
    float y = objetive.position.y + yAditionPerSecond * deltaTime;
    y = yAditionPerSecond < 0 ? (y <= positionObjetive.y ? positionObjetive.y : y) : (positionObjetive.y < y ? positionObjetive.y : y);
    float z = objetive.position.z + zAditionPerSecond * deltaTime;
    z = zAditionPerSecond < 0 ? (z <= positionObjetive.z ? positionObjetive.z : z) : (positionObjetive.z < z ? positionObjetive.z : z);
    objetive.transform.position = new Vector3(x, y, z);
  }

  public override bool IsFinished() {
    return Mathf.Abs(objetive.position.x - positionObjetive.x) < 0.001f && Mathf.Abs(objetive.position.y - positionObjetive.y) < 0.001f && Mathf.Abs(objetive.position.z - positionObjetive.z) < 0.001f;
  }

  public override void EffectReset() {
    objetive.transform.position = initialPosition;
  }

  public override void EffectTerminate() {
    objetive.transform.position = positionObjetive;
  }
}
