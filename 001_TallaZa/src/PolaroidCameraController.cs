/*
 * Photographs the character of the parent LSPanelResident. It hides that panel and shoots through
 * LSPolaroidCamera with the name in red as caption, at 305 by 230, into the shared photoPath. It
 * then opens a preview whose background animates from clear to half-transparent black.
 */
using UnityEngine;

public class PolaroidCameraController : MonoBehaviour
{
    /// <summary>
    /// The same size goes to the render and to the preview.
    /// </summary>
    int photoWidth = 305;
    int photoHeight = 230;

    void Start()
    {
    }

    void Update()
    {
    }

    void TakePhoto()
    {
        GameObject go = this.transform.parent.gameObject;
        LSPanelResident panel = go.GetComponent<LSPanelResident>();
        ICharacter data = panel.CharacterData;
        panel.Hide();

        // 格納先にPersistentDataPathを直接は使わない。
        string photoFile = LSPolaroidCamera.Instance.photoPath;

        LSPolaroidCamera.Instance.TakePhoto(
            data,
            "<color=red>" + data.Name + "</color>",
            photoWidth,
            photoHeight,
            photoFile,
            this.ShowPreview
        );
    }

    void ShowPreview(Texture2D tex)
    {
        LSPolaroidCameraPreview preview = SE9UIManager.CreateWindow<LSPolaroidCameraPreview>(string.Empty, true);

        preview.SetTexture(tex, photoWidth, photoHeight);
        preview.useBackground = true;
        preview.isBackgroundClickable = true;
        preview.useBackgroundColorAnim = true;
        preview.bgColorBegin = new Color(0f, 0f, 0f, 0f);
        preview.bgColor = new Color(0f, 0f, 0f, 0.5f);
        SE9UIManager.ShowWindow( preview );
    }

}
