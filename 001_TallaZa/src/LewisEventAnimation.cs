/*
 * Reacts to named events for one of three Lewis sprites, chosen by id. Most handlers move the
 * object to the UICamera3D layer when the event concerns its own id and to Default otherwise, so
 * only the matching sprite is on that layer. The stick events also start LaunchFx, which waits for
 * a target frame, shows the pon effect through LSOpeningSequence and, for the last stick, opens
 * the curtain.
 */
using UnityEngine;
using System.Collections;

public class LewisEventAnimation : MonoBehaviour
{
    public enum SpriteID
    {
        LewisWalk = 0,
        LewisStick,
        LewisWait,
    }
    public SpriteID id;
    public Vector3 ponFxLocator;

    public float firstPonTargetFrame = 45f;
    public float secondPonTargetFrame = 35f;

    private SsSprite sprite;
    /// <summary>
    /// Set by OnStick; 1 marks the last stick, which makes LaunchFx use the second target frame and
    /// open the curtain.
    /// </summary>
    private int isLast;

    void Start()
    {
        sprite = GetComponent<SsSprite>();
    }

    private void OnAnimationEnd()
    {
        LogInfo("walk end..");

        switch ((int)id)
        {
            case (int)SpriteID.LewisWalk:
                gameObject.layer = LayerMask.NameToLayer("Default");
                break;
            case (int)SpriteID.LewisStick:
                gameObject.layer = LayerMask.NameToLayer("UICamera3D");
                sprite.Play();

                // The LaunchFx started next uses this position and reads isLast as OnStick last
                // left it.
                ponFxLocator.x = 340f;
                ponFxLocator.y = -180f;
                StartCoroutine("LaunchFx");
                break;
        }

    }

    private void OnWaiting()
    {
        if ((int)id == (int)SpriteID.LewisWait)
        {
            gameObject.layer = LayerMask.NameToLayer("UICamera3D");
            sprite.Play();
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }

    private void OnWalk(int isDone)
    {
        // Only isDone equal to 0 changes anything.
        if (isDone == 0)
        {
            if ((int)id == (int)SpriteID.LewisWalk)
            {
                gameObject.layer = LayerMask.NameToLayer("UICamera3D");
            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer("Default");
            }
        }
    }

    private void OnStick(int isLast)
    {
        this.isLast = isLast;
        // Other values keep whatever position was set before.
        if (this.isLast == 1)
        {
            ponFxLocator.x = 0f;
            ponFxLocator.y = -180f;
        }
        if ((int)id == (int)SpriteID.LewisStick)
        {
            gameObject.layer = LayerMask.NameToLayer("UICamera3D");
            // Rewinds to frame 0 so LaunchFx waits through the frames up to the target.
            sprite.AnimFrame = 0;
            sprite.Play();
            StartCoroutine("LaunchFx");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }

    void OnWalkingBackCenter(int isDone)
    {
        if (isDone == 0)
        {
            if ((int)id == (int)SpriteID.LewisWalk)
            {
                // Flips the walk sprite horizontally for the walk back.
                sprite.hFlip = !sprite.hFlip;
                gameObject.layer = LayerMask.NameToLayer("UICamera3D");
            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer("Default");
            }
        }
    }

    private void OnSpriteFlip()
    {
        sprite.hFlip = !sprite.hFlip;
    }

    private IEnumerator LaunchFx()
    {
        string name = "pon_pon_ssa";

        // Example: the first stick waits until frame 45, the last stick (isLast 1) until frame 35.
        var currentTargetFrame = (this.isLast == 1) ? secondPonTargetFrame : firstPonTargetFrame;


        while (sprite.AnimFrame < currentTargetFrame)
        {
            yield return null;
        }
        LSOpeningSequence.Instance.ShowFx(name, ponFxLocator );

        // this is 2nd one
        if (isLast == 1)
        {
            LSOpeningSequence.Instance.OpenCurtain();
        }

    }

    private void OnOpeningSequenceEnded()
    {
        if ((int)id == (int)SpriteID.LewisStick)
        {
            SE9Logger.LogDebug("Start fade out ....");
            LSOpeningSequence.Instance.OnSequenceHasEnded();
        }

    }

    

    private void LogInfo(string inf)
    {
        SE9Logger.LogDebug(gameObject.name + " from anim event : " + inf);
    }
}
