/*
 * Shows a captured photo as a card that slides up from below with a slight tilt, and slides it
 * back down before the panel closes. SetTexture must be called before the panel is shown, because
 * OnShow sizes the card from the stored width and height.
 */
using UnityEngine;
using System.Collections;

public class LSPolaroidCameraPreview : LSBasePanel
{

    public UITexture texture;
    public GameObject buttonBar;

    private int _width;
    private int _height;

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
        // The scale is in pixels taken from SetTexture; if SetTexture was not called first, both
        // fields are 0.
        texture.transform.localScale = new Vector3(_width, _height, 1);

        var fromPos = new Vector3(0, -400, 0);
        var toPos = new Vector3(0, 0, 0);
        var fromAngle = new Vector3(0, 0, 0);
        var toAngle = new Vector3(0, 0, 10f);

        // Parks the button bar half a screen height below the centre.
        buttonBar.transform.localPosition = new Vector3(0, -Screen.height / 2f, 0);
        texture.transform.localPosition = fromPos;
        texture.transform.localRotation = Quaternion.Euler(fromAngle); 
        TweenPosition.Begin(texture.gameObject, 0.5f, toPos); 
        TweenRotation.Begin(texture.gameObject, 0.5f, Quaternion.Euler(toAngle));

    }

    public override void Close()
    {
        StartCoroutine(_Close());
    }

    private IEnumerator _Close()
    {
        var toPos = new Vector3(0, -400, 0);
        TweenPosition.Begin(texture.gameObject, 0.3f, toPos);
        // Waiting out the 0.3 s tween lets the slide-out finish before the base close runs.
        yield return new WaitForSeconds(0.3f);
        base.Close();
    }

    public void SetTexture(Texture2D tex, int width, int height)
    {
        texture.mainTexture = tex;
        _width = width;
        _height = height;
    }

    public void SendPhoto()
    {
        LSPolaroidCamera.Instance.SendPhotoViaLine();
        Close();
    }
}
