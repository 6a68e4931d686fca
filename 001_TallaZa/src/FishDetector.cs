/*
 * Watches the rod's trigger. When a tagged fish enters, a grabTime window opens: any
 * FingerGestures event during it hooks the fish, and otherwise TimeOver releases it. Water entry
 * and exit switch the rod chains through FishRodManager. Initialize must run before each catch to
 * clear state and subscribe, and Reset unsubscribes.
 */
using UnityEngine;
using System;

public class FishDetector : MonoBehaviour {
  public string fishTag = "Fish";
  public string waterTag = "Water";
  public FishRodManager fishRodManager;
  public FishGameManager manager;
  public float grabTime = 1f;

  private Action fishTaken;
  /// <summary>
  /// Raised once per successful swipe, after the rod manager has been told.
  /// </summary>
  public event Action OnFishTaken {
    add {
      fishTaken += value;
    }
    remove {
      fishTaken -= value;
    }
  }

  private Collider currentDetected;
  private bool canTake;
  private bool didGetFish;
  private HelperGizmos helper;

  void Start() {
    helper = GetComponent<HelperGizmos>();
  }

  public void Initialize() {
    canTake = false;
    didGetFish = false;
    currentDetected = null;
    // Each call adds another subscription, so two Initialize calls without a Reset deliver every
    // gesture twice.
    FingerGestures.OnGestureEvent += OnSwipeEvent;
  }
  public void Reset() {
    FingerGestures.OnGestureEvent -= OnSwipeEvent;
  }

	void OnDestroy() {
		Reset ();
	}

  void OnTriggerEnter(Collider other) {
    // Only one fish is held at a time; fish entering while currentDetected is set are ignored.
    if (other.CompareTag(fishTag) && currentDetected == null) {
      if (helper) {
        helper.color = Color.red;
      }
      currentDetected = other;
      canTake = true;
      manager.SwipePriority = true;
      currentDetected.transform.SendMessage("OnFishStop", true, SendMessageOptions.RequireReceiver);
      // TimeOver runs after grabTime seconds unless a swipe or AbortTake cancels it.
      Invoke("TimeOver", grabTime);
    } else if (other.CompareTag(waterTag)) {
      fishRodManager.OnRodInWater();
    }
  }

  void OnTriggerExit(Collider other) {
    if (other.CompareTag(fishTag)) {
    } else if (other.CompareTag(waterTag)) {
      SE9Logger.LogDebug("has exited water...");
      fishRodManager.OnRodOutOfWater();
    }
  }

  void TimeOver() {
    // After a catch the fish stays held. Otherwise it is told to swim again and the slot is freed.
    if (didGetFish) {
      return;
    }
    canTake = false;
    manager.SwipePriority = false;
    if (currentDetected != null) {
      currentDetected.transform.SendMessage("OnFishStop", false, SendMessageOptions.RequireReceiver);
      currentDetected = null;
    }
  }

  public void AbortTake() {
    TimeOver();
    if (IsInvoking("TimeOver")) {
      CancelInvoke("TimeOver");
    }
  }

  void OnSwipeEvent(Gesture gesture) {
    SE9Logger.LogDebug("Get swipe event gesture");
    // Any gesture type counts; canTake limits it to the grab window.
    if (canTake) {
      SE9Logger.LogDebug("Take Fish from Swipe");
      didGetFish = true;
      GrabFish();
      CancelInvoke("TimeOver");
      fishRodManager.OnFishTaken();
      if (fishTaken != null) {
        fishTaken();
      }
      // Unsubscribes, so later gestures do nothing until the next Initialize.
      Reset();
    }
  }

  private void GrabFish() {
    var t = currentDetected.transform;
    t.SendMessage("OnFishTaken", this.transform, SendMessageOptions.RequireReceiver);

    // Pins the fish to the detector's rigidbody with a sprung hinge about z, letting it swing up
    // to 60° either way.
    var hj = t.gameObject.AddComponent<HingeJoint>();
    hj.connectedBody = rigidbody;
    hj.axis = Vector3.forward;
    hj.anchor = new Vector3(0, -35, -70);
    hj.useSpring = true;
    var spring = hj.spring;
    spring.spring = 10f;
    hj.spring = spring;
    hj.useLimits = true;
    var limits = hj.limits;
    limits.min = -60;
    limits.max = 60;
    hj.limits = limits;
  }
}
