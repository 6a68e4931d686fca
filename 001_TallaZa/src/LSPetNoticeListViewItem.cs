/*
 * Pet notice row that shows the pet sprite and message from the PetNoticeModel in Settings. On
 * click it finds the live pet for the visit, looking up the player's own pet by player-pet id or a
 * visiting pet by visit id. It then closes the parent dialog and moves the camera in front of that
 * pet.
 */
using System.Collections;
using UnityEngine;

public class LSPetNoticeListViewItem : SE9UIListViewItem
{
    public const string SETTINGS_KEY_MODEL_DATA = "MODEL_DATA";
    
    public LSUILabel messageLabel;
    public PetSprite sprite;

    public LSPetNoticeDialog ParentDialog { get; set; }

    public PetNoticeModel NoticeData
    {
        get
        {
            // Returns null when the key is absent; ApplySettings and the click handler use the
            // result without a null check.
            object noticeData = Settings.ContainsKey(SETTINGS_KEY_MODEL_DATA) ? Settings[SETTINGS_KEY_MODEL_DATA] : null;
            return noticeData == null ? null : (PetNoticeModel)noticeData;
        }
    }

    public override void ApplySettings()
    {
        base.ApplySettings();


        sprite.Pet = NoticeData.MasterPet;
        messageLabel.text = NoticeData.GetMessage();
        Debug.Log(NoticeData.GetMessage());
    }

    void NoticeItemOnClicked()
    {
        var visitData = NoticeData.PlayerPetVisit;
        // Notices without visit data ignore clicks.
        if (visitData == null)
        {
            return;
        }
        Pet pet = null;
        if (visitData.IsMyPetVisit)
        {
            pet = SE9Singleton<PetManager>.Instance.GetPlayerPet(visitData.PlayerPetId);
        }
        else
        {
            pet = SE9Singleton<PetManager>.Instance.GetVisitPet(visitData.Id);
        }
        if (pet != null)
        {
            // ParentDialog must be assigned before a click reaches this line.
            ParentDialog.Close();
            StartCoroutine(MoveCameraToPet(pet.transform));
        }
    }

    IEnumerator MoveCameraToPet(Transform petTransform)
    {
        var scrollManager = SE9Singleton<LSScrollManager>.Instance;
        // Any running scroll and earlier camera move are stopped first, so only this move drives
        // the camera.
        scrollManager.StopScroll();
        scrollManager.CancelMoveCameraCoroutine();

        yield return scrollManager.MoveCameraInFrontOf(petTransform, true);
    }
}
