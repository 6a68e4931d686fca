/*
 * Extends the building controller for a bottle whose sprite follows the state of the
 * KeseranPasaran game session. On each manager status change, the session flag is copied into the
 * sprite and its animation is refreshed. The subscription is made in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;

public class KeseranPasaranBottleController : BuildingController
{
    private KeseranPasaranBottleSprite Sprite
    {
        get { return (KeseranPasaranBottleSprite) base.Sprite; }
    }

    protected override void Awake()
    {
        base.Awake();
        KeseranPasaranGameManager.Instance.StatusChanged += KeseranPasaranGameManager_StatusChanged;
    }

    protected override void UpdateSpriteParameters()
    {
        // The session flag is set before base.UpdateSpriteParameters runs, so the base update
        // already sees the current value.
        if (this.Sprite != null)
        {
            var manager = KeseranPasaranGameManager.Instance;
            this.Sprite.InGameSession = manager.InSession;
        }
        base.UpdateSpriteParameters();
    }

    void KeseranPasaranGameManager_StatusChanged(KeseranPasaranGameManager sender)
    {
        this.UpdateSpriteParameters();
        if (this.Sprite != null)
        {
            // The animation is refreshed after the parameters, so it uses the new session flag.
            this.Sprite.UpdateAnimation();
        }
    }

    protected override void OnDestroy()
    {
        // The unsubscribe is skipped during application quit, so
        // KeseranPasaranGameManager.Instance is not touched then.
        if (!LSGameManager.applicationQuit)
        {
            KeseranPasaranGameManager.Instance.StatusChanged -= KeseranPasaranGameManager_StatusChanged;
        }
        base.OnDestroy();
    }
}
