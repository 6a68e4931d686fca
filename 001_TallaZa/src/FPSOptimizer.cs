/*
 * Adjusts Application.targetFrameRate between 60 and 30 by averaging frame time over windows of 61
 * frames and comparing the average with the ideal frame time for the current target. A window 10%
 * or more slower than ideal sets 30 and resets the good-window streak. Otherwise 30 is kept until
 * the streak exceeds 5, and then 60 is requested. Once more than 30 consecutive evaluations leave
 * the rate unchanged, the component destroys itself and the last rate stays.
 */
using UnityEngine;

public class FPSOptimizer : SE9Singleton<FPSOptimizer> {
  const int FRAME_NUM_PER_ESTIMATION = 60;
  const float AVERAGE_DELTA_TIME_DELAY_RATIO_THRESHOLD_OF_GOOD_PERFORMANCE = 0.1f;
  const int FPS_HIGH = 60;
  const int FPS_NORMAL = 30;
  const int CONTINUOUS_GOOD_PERFORMANCE_NUM_FOR_SET_HIGH_FPS_THRESHOLD = 5;
  const int CONTINUOUS_SAME_FPS_NUM_FOR_FIX_FPS = 30;

  int continuousSameFPSNum;
  float deltaTimeSum;
  int sumFrameNum;
  int continuousGoodPerformanceNum;

  public void Initialize() {
    deltaTimeSum = 0f;
    sumFrameNum = 0;
  }

  void Update() {
    if (continuousSameFPSNum > CONTINUOUS_SAME_FPS_NUM_FOR_FIX_FPS) {
      Destroy(this);
      return;
    }
    
    if (sumFrameNum <= FRAME_NUM_PER_ESTIMATION) {
      deltaTimeSum += Time.deltaTime;
      sumFrameNum++;
    } else {
      float averageDeltaTime = deltaTimeSum / sumFrameNum;
      float idealDeltaTime = (1f / Application.targetFrameRate);
      float delayTime = averageDeltaTime - idealDeltaTime;
      // Example: a target of 60 gives an ideal of 0.0167 s; an average of 0.02 s gives a ratio of
      // 0.2, so the rate falls to 30.
      float delayRatio = delayTime / idealDeltaTime;

      if (AVERAGE_DELTA_TIME_DELAY_RATIO_THRESHOLD_OF_GOOD_PERFORMANCE <= delayRatio) {
        switch (Application.targetFrameRate) {
        case FPS_HIGH:
          SetFPS(FPS_NORMAL);
          break;
        case FPS_NORMAL:
          SetFPS(FPS_NORMAL);
          break;
        }        
        continuousGoodPerformanceNum = 0;
      } else {
        if (CONTINUOUS_GOOD_PERFORMANCE_NUM_FOR_SET_HIGH_FPS_THRESHOLD < continuousGoodPerformanceNum) {
          SetFPS(FPS_HIGH);
        } else {
          SetFPS(FPS_NORMAL);
        }
        continuousGoodPerformanceNum++;
      }

      Initialize();
    }
  }

  private void SetFPS(int fps) {
    if (Application.targetFrameRate != fps) {
      continuousSameFPSNum = 0;
      Application.targetFrameRate = fps;
    } else {
      continuousSameFPSNum++;
    }
  }
}
