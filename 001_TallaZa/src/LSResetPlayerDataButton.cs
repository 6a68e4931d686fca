/*
 * Fades in a reset-player-data button during the game starting sequence and forwards its clicks to
 * the controller. Each frame it hides the button while a player data reset is in progress or the
 * opening plays, and otherwise raises all widgets' alpha toward maxAlpha; the collider is enabled
 * only while alpha is above zero.
 */
using UnityEngine;
using UniRx;

public class LSResetPlayerDataButton : SE9MonoBehaviour {
    public GameStartingSequenceController startAppViewController;
    public UIWidget[] widgets;
    public float deltaAlpha = 0.08f;
    public float maxAlpha = 0.7f;

    private GameStartingSequence startApp;

    private float transitionAlpha;
    private Collider cachedCollider;

    public static LSResetPlayerDataButton Instance { get; private set; }

    void Awake() {
        Instance = this;
        this.cachedCollider = this.collider;
        this.SetAlpha(0f);
        this.startApp = SE9Singleton<GameStartingSequence>.Instance;
        UIEventListener.Get(this.gameObject).onClick += (_) => {
            if (this.startAppViewController != null) {
                // Handled by an OnResetPlayerDataButtonClick method on the controller's
                // GameObject, via Unity's SendMessage.
                this.startAppViewController.SendMessage("OnResetPlayerDataButtonClick", this);
            }
        };
    }

    void Update() {
        if (this.startAppViewController.PlayerDataResetState != PlayerDataResetState.None
            || this.startApp.IsTaskActive(GameStartingSequence.TaskToken.PlayOpening)) {
            this.SetAlpha(0f);
        } else {
            this.AddAlpha(Time.deltaTime * this.deltaAlpha);
        }
    }

    public void AddAlpha(float delta) {
        // With the defaults, 0.08 per second reaches 0.7 after 8.75 seconds; hiding does not reset
        // transitionAlpha, so fading resumes from that value.
        this.transitionAlpha = Mathf.Clamp(this.transitionAlpha + delta, 0, this.maxAlpha);

        this.SetAlpha(this.transitionAlpha);
    }

    private void SetAlpha(float alpha) {
        for (int i = 0, j = this.widgets.Length; i < j; i++) {
            this.widgets[i].alpha = alpha;
        }

        if (alpha > 0f) {
            this.cachedCollider.enabled = true;
        } else {
            this.cachedCollider.enabled = false;
        }
    }
}
