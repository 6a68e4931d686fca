/*
 * Title splash screen whose visibility is the enabled state of its camera, and which raises
 * OnGameStartButtonClick when the start button is clicked. Awake makes the button inactive until
 * SetGameStartButtonActive turns it on.
 */
using System;
using UnityEngine;

public class LSTitleSplash : MonoBehaviour {
    public event Action<LSTitleSplash> OnGameStartButtonClick;

    public Camera cam;
    public UIPanel uiPanel;
    public GameObject uiGameStartButton;

    public bool IsGameStartButtonActive {
        get {
            // Uses activeInHierarchy, so an inactive parent makes this false.
            return uiGameStartButton.activeInHierarchy;
        }
    }

    public bool IsShown {
        get {
            return cam != null && cam.enabled;
        }
    }

    private void Awake() {
        UIEventListener.Get(uiGameStartButton).onClick += _ => {
            if (OnGameStartButtonClick != null) {
                OnGameStartButtonClick(this);
            }
        };
        uiGameStartButton.SetActive(false);
    }

    public void SetGameStartButtonActive(bool active) {
        uiGameStartButton.SetActive(active);
    }

    public void Dismiss() {
        cam.enabled = false;
    }

    public void Show() {
        cam.enabled = true;
    }
}
