/*
 * Coordinates the rod. Initialize resets it and parks it far away, water events are forwarded to
 * FishRod, and a catch raises it 300 units over 1 s before reporting the end to FishGameManager.
 */
using UnityEngine;

public class FishRodManager : MonoBehaviour {
  public FishGameManager fishGameManager;
  public FishRod fishRod;

  void Awake() {
  }

  public void Initialize() {
    fishRod.Reset();
    transform.localPosition = new Vector3(10000, 10000, 10000);
  }

  public void OnRodInWater() {
    fishRod.SetChainTargetPosition(true);
  }

  public void OnRodOutOfWater() {
    fishRod.SetChainTargetPosition(false);
  }

  public void OnFishTaken() {
    TweenPosition.Begin(gameObject, 1, transform.localPosition + new Vector3(0, 300, 0));
    // The 1.1 s delay lets the 1 s tween finish first.
    Invoke("Reset", 1.1f);
  }

  void Reset() {
    fishGameManager.OnFishTakenProcessEnd();
  }
}
