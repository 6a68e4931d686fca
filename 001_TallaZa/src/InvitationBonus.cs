/*
 * Shows one invitation reward entry. Tapping its detail button opens a reward-detail dialog for
 * that invitation's id, and any UIPanel on the same object is removed at start.
 */
using UnityEngine;

public class InvitationBonus : MonoBehaviour
{
    public InvitationEvent invitationEventsData;
    public UISprite spriteImage;
    public UIButtonMessage button;
    public GameObject completeLabel;

    void Start()
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            Destroy(panel);
        }
    }

    void DetailBonus_Tap(GameObject sender)
    {
        var dialog = SE9UIManager.CreateWindow<LSDetailRewardDialog>(string.Empty);
        dialog.SetRewardInformation(invitationEventsData.Id);

        SE9UIManager.ShowWindow(dialog, false, true);
    }
}
