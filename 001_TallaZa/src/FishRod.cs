/*
 * Holds the rod's chain segments. It resets or rotates the first segment and broadcasts the
 * in-water state to every segment, each of which needs an OnTargetPosition receiver such as
 * FishRodEventListener.
 */
using UnityEngine;

public class FishRod : MonoBehaviour {

  private const string TARGET_POSITION_MSG = "OnTargetPosition";

  public GameObject[] chainArr;
  public float catchRotation;
  public Transform fishRodPivot;
  public float tweenSpeed = 10f;

  void Start() {
    if (chainArr.Length <= 0) {
      SE9Logger.LogWarning(gameObject.name + ": Oops, there is no chain component in array, nothing will be set !!");
    }
  }

  /// <summary>
  /// Reset and SetFirstChainRotationAngle index element 0, so they need a non-empty chainArr; Start
  /// only warns.
  /// </summary>
  public void Reset() {
    chainArr[0].transform.eulerAngles = Vector3.zero;
    StopCoroutine("FishRodSwipeAnimation");
  }

  public void HasGotFish() {
  }

  public void SetFirstChainRotationAngle(float amount) {
    var chain = chainArr[0].transform;
    chain.eulerAngles = new Vector3(0, 0, amount);
  }

  public void SetChainTargetPosition(bool hasEntered) {
    for (int i = 0, max = chainArr.Length; i < max; i++) {
      chainArr[i].SendMessage(TARGET_POSITION_MSG, hasEntered, SendMessageOptions.RequireReceiver);
    }
  }
}
