/*
 * Turns one fortune-telling card when it is tapped. Pressing disables every card's collider
 * through the panel; releasing asks the panel for a draw, then flips the card with a rotation
 * tween and a one-shot sparkle animation. A timed Invoke swaps the visible face partway through
 * the tween, and the tween's finish callback clears the turn flag and asks the panel for the prize
 * dialog. The turn flag is static, so a turn on any card blocks new turns on every card until it
 * ends or ResetCardTurn runs.
 */
using UnityEngine;

/// <summary>
/// Fortune card controller.
/// </summary>
public class FortuneCardController : MonoBehaviour
{
    /// <summary>
    /// How number of times to repeat the consecutive fortune telling 
    /// </summary>
    public const int FORTUNE_TELLING_CONTINUE_COUNT = 5;
    
    /// <summary>
    /// The fortune telling panel.
    /// </summary>
    [SerializeField]
    private LSFortuneTellingRoomPanel fortuneTellingPanel;

    /// <summary>
    /// The card foreground.
    /// </summary>
    [SerializeField]
    private GameObject cardForeground;
    
    /// <summary>
    /// The card background.
    /// </summary>
    [SerializeField]
    private GameObject cardBackground;

    /// <summary>
    /// The pika pika animation.
    /// </summary>
    [SerializeField]
    private SsSprite pikaPikaAnimation;
    
    /// <summary>
    /// Cached in Awake from this GameObject; StartCardTurnOver needs it to be present.
    /// </summary>
    private TweenRotation tweenRotation;

    /// <summary>
    /// Wether the card is being turned over. 
    /// </summary>
    /// <value><c>true</c> if is card being turn over; otherwise, <c>false</c>.</value>
    private static bool isCardBeingTurnOver = false;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake ()
	{
		tweenRotation = GetComponent(typeof(TweenRotation)) as TweenRotation;
	}
    
    /// <summary>
    /// Called when card is pressed.
    /// Starts the card turn over if it is not being turned over. 
    /// </summary>
    /// <param name="pressed">If set to <c>true</c> pressed.</param>
    private void OnPress(bool pressed)
    {
        // disable all card
        if (pressed)
        {
            // Press-down only locks all cards; the turn itself starts on release.
            this.fortuneTellingPanel.DisableCardColliders();
        }
        else
        {
            // The static flag is shared by all instances, so a release is ignored while any card
            // is mid-turn.
            if (!isCardBeingTurnOver)
            {
                StartCardTurnOver();
            }
        }
    }
    
    /// <summary>
    /// Sets the card face wether it is forground-face or background-face.
    /// </summary>
    /// <param name="foreground">If set to <c>true</c> foreground.</param>
    public void SetCardFace(bool foreground)
    {
        if (foreground)
        {
            cardForeground.SetActive(true);
            cardBackground.SetActive(false);
        }
        else
        {
            cardForeground.SetActive(false);
            cardBackground.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the card turn.
    /// </summary>
    public void ResetCardTurn()
    {
        // Clears the shared flag so any card can start a turn again, and stops the rotation tween
        // if one was cached.
        isCardBeingTurnOver = false;

		if (tweenRotation != null)
		{
			tweenRotation.enabled = false;
		}
    }
    
    /// <summary>
    /// Starts the card turn over.
    /// </summary>
    private void StartCardTurnOver()
    {
		// The draw is requested on the panel before any animation starts.
		FortuneTelling();

        isCardBeingTurnOver = true;
        SetCardFace(true);
        // Restarts the tween, so a card that was turned before animates again from 0 to 110
        // degrees about Y.
        tweenRotation.Reset();
        tweenRotation.from = Vector3.zero;
        tweenRotation.to = new Vector3(0f, 110f, 0f);
        // The finish callback is found by method name on this GameObject, so renaming
        // EndCardTurnOver stops the end of the turn from running.
        tweenRotation.eventReceiver = this.gameObject;
        tweenRotation.duration = 1.2f;
        tweenRotation.callWhenFinished = "EndCardTurnOver";
        tweenRotation.Play(true);

        // At 1.0 s, before the 1.2 s tween ends, the face switches to the background; the string
        // must match the SwitchCard method name.
        Invoke("SwitchCard", 1.0f);

        PikaPikaAnimation();
    }

    /// <summary>
    /// switch the face of card to be background face
    /// </summary>
    private void SwitchCard()
    {
        SetCardFace(false);
    }

	private void FortuneTelling() {
        // Consecutive mode requests FORTUNE_TELLING_CONTINUE_COUNT draws, which EndCardTurnOver
        // matches with the plural prize dialog.
        if (fortuneTellingPanel.isConsecutive) {
            fortuneTellingPanel.DoFortuneTellingContinue(FORTUNE_TELLING_CONTINUE_COUNT);
        }
        else {
            fortuneTellingPanel.DoFortuneTelling();
		}
	}

    /// <summary>
    /// Ends the card turn over.
    /// </summary>
    private void EndCardTurnOver()
    {
        // Clearing the flag here re-enables taps on every card before the prize dialog opens.
        isCardBeingTurnOver = false;

        if (fortuneTellingPanel.isConsecutive) {
            fortuneTellingPanel.showGetPluralPrizeDialog();
        }
        else {
            fortuneTellingPanel.showGetPrizeDialog();
		}
    }

    private void PikaPikaAnimation()
    {
        this.pikaPikaAnimation.gameObject.SetActive(true);
        // Rewinding to frame 0 with PlayCount 1 makes the sparkle play once from its start on
        // every turn.
        this.pikaPikaAnimation.AnimFrame = 0f;
        this.pikaPikaAnimation.PlayCount = 1;
        this.pikaPikaAnimation.PlayDirection = SsAnimePlayDirection.Forward;
        this.pikaPikaAnimation.Play();
    }
}
