/*
 * Adjusts the invitation description layout to the player's language at start. Thai shrinks the
 * over-text group to 0.9 scale, shifts it to (50, 0, -1) and moves the left text to x -230. Every
 * other language restores unit scale, zero position and x -150.
 */
using UnityEngine;

public class InvitationDialogDescription : MonoBehaviour
{
    public GameObject overTextParent;
    public GameObject overTextChildrenLeftText;

    private readonly Vector3 TH_SIZE = new Vector3(0.9f, 0.9f, 0.9f);
    private readonly Vector3 TH_POSITION = new Vector3(50f, 0, -1f);
    private float DEFAULT_LEFT_TEXT_POSITION = -150f;
    private float TH_LEFT_TEXT_POSITION = -230f;

    void Start()
    {
        if (LSGameManager.GameContext.Player.Language.Code == LSUserLanguageCode.th)
        {
            overTextParent.transform.localScale = TH_SIZE;
            overTextParent.transform.localPosition = TH_POSITION;
            SE9UnityTools.SetTransformLocalPositionX(overTextChildrenLeftText.transform, TH_LEFT_TEXT_POSITION);
        }
        else
        {
            overTextParent.transform.localScale = Vector3.one;
            overTextParent.transform.localPosition = Vector3.zero;
            SE9UnityTools.SetTransformLocalPositionX(overTextChildrenLeftText.transform, DEFAULT_LEFT_TEXT_POSITION);
        }
    }
}
