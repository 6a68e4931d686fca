/*
 * Keeps a VertexWave changing. Start schedules Process after timeInterval, and Process picks
 * speed, amplitude or frequency at random. The matching coroutine eases that field toward a random
 * value in its range, then schedules the next Process. Because each run schedules the next only
 * when it ends, only one change runs at a time. OnDisable cancels the pending Invoke and any
 * running change.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(VertexWave))]
public class VertexWaveScheduler : MonoBehaviour {
  private VertexWave vertexWave;
  /// <summary>
  /// Closeness at which a change counts as done.
  /// </summary>
  private const float EPSILON = 0.001f;
  public float timeInterval = 1f;
  public Vector2 speedRange = new Vector2(0.1f, 1f);
  public float minDeltaSpeed = 0.1f;
  public Vector2 amplitudeRange = new Vector2(0.01f, 0.1f);
  public float minDeltaAmplitude = 0.01f;
  public Vector2 frequencyRange = new Vector2(2, 8f);
  public float minDeltaFrequency = 2f;

  // Use this for initialization
  void Start() {
    vertexWave = GetComponent<VertexWave>();
    if (vertexWave != null) {
      Invoke("Process", timeInterval);
    }
  }

  void OnDisable() {
    CancelInvoke();
    StopAllCoroutines();
  }

  IEnumerator ChangeSpeed() {
    var newSpeed = GetRandom(speedRange, vertexWave.speed);
    float delta = Mathf.Abs(vertexWave.speed - newSpeed);
    // Targets nearer than the minimum delta are skipped and a new pick follows after timeInterval,
    // e.g. a speed change from 0.5 to 0.55 with minDeltaSpeed 0.1.
    if (!IsDeltaValid(delta, minDeltaSpeed)) {
      Invoke("Process", timeInterval);
      yield break;
    }
    while (delta > EPSILON) {
      // Each frame covers Time.deltaTime of the remaining gap, so the approach slows as it nears.
      // At 60 fps a gap of 0.6 takes about 380 frames, roughly 6.3 s, to fall below 0.001.
      vertexWave.speed = Mathf.Lerp(vertexWave.speed, newSpeed, Time.deltaTime);
      delta = Mathf.Abs(vertexWave.speed - newSpeed);
      yield return null;
    }
    Invoke("Process", timeInterval);
  }

  IEnumerator ChangeAmplitude() {
    var newAmplitude = GetRandom(amplitudeRange, vertexWave.amplitude);
    float delta = Mathf.Abs(vertexWave.amplitude - newAmplitude);
    if (!IsDeltaValid(delta, minDeltaAmplitude)) {
      Invoke("Process", timeInterval);
      yield break;
    }
    while (delta > EPSILON) {
      vertexWave.amplitude = Mathf.Lerp(vertexWave.amplitude, newAmplitude, Time.deltaTime);
      delta = Mathf.Abs(vertexWave.amplitude - newAmplitude);
      yield return null;
    }
    Invoke("Process", timeInterval);
  }

  IEnumerator ChangeFrequency() {
    var newFrequency = GetRandom(frequencyRange, vertexWave.frequency);
    float delta = Mathf.Abs(vertexWave.frequency - newFrequency);
    if (!IsDeltaValid(delta, minDeltaFrequency)) {
      Invoke("Process", timeInterval);
      yield break;
    }
    while (delta > EPSILON) {
      vertexWave.frequency = Mathf.Lerp(vertexWave.frequency, newFrequency, Time.deltaTime);
      delta = Mathf.Abs(vertexWave.frequency - newFrequency);
      yield return null;
    }
    Invoke("Process", timeInterval);
  }

  void Process() {
    // With int arguments the upper bound is excluded, so index is 0, 1 or 2.
    var index = Random.Range(0, 3);
    switch (index) {
      case 0:
        StartCoroutine("ChangeSpeed");
        break;
      case 1:
        StartCoroutine("ChangeAmplitude");
        break;
      case 2:
        StartCoroutine("ChangeFrequency");
        break;
      default:
        SE9Logger.LogDebug(gameObject.name + "No Process, reinvoking...");
        Invoke("Process", timeInterval);
        break;
    }
  }

  /// <summary>
  /// The test is strict: a delta equal to the margin is rejected.
  /// </summary>
  bool IsDeltaValid(float delta, float margin = 0.5f) {
    return delta > margin;
  }

  /// <summary>
  /// An exact 0 from the range returns the current value, so the delta is 0 and the change is
  /// skipped.
  /// </summary>
  float GetRandom(Vector2 range, float currentValue) {
    var f = UnityEngine.Random.Range(range.x, range.y);
    return f == 0 ? currentValue : f;
  }
}
