/*
 * Renders a character into an image file for sharing. Instance finds an object in the scene or
 * instantiates the PolaroidCamera prefab from Resources, with its camera switched off. TakePhoto
 * runs a coroutine that turns the camera on, sets the character model, waits so the model can
 * render, sets the caption and renders to an image of the given size and path. It then turns the
 * camera off and calls onFinish only when both the texture and the callback are non-null.
 */
using UnityEngine;
using System.Collections;

public class LSPolaroidCamera : MonoBehaviour {
    
    public CharacterSprite characterSprite;
    public Camera polaroidCamera;
    public TextMesh label;	
	
    #region singleton

    /// <summary>
    /// Accessor will instantiate instance if needed.
    /// </summary>
    /// <value>The instance.</value>
    public static LSPolaroidCamera Instance {
        get {
            if( instance == null ) {
                // An instance in the scene is used before falling back to the prefab.
                instance = FindObjectOfType( typeof( LSPolaroidCamera ) ) as LSPolaroidCamera;
            }
  
            if( instance == null ) {
                GameObject ins = Instantiate(Resources.Load("Prefab/PolaroidCamera")) as GameObject;
                instance = ins.GetComponent<LSPolaroidCamera>();
                ins.name = "_PolaroidCamera";		
				// The camera stays off except while _TakePhoto is shooting.
				instance.polaroidCamera.gameObject.SetActive(false);
            }
  
            return instance;
        }
    }
  
    static LSPolaroidCamera instance;	
    #endregion
    public string photoPath {
        get {
            // SendPhotoViaLine sends this path, so a photo meant to be sent must be rendered with
            // it as the filename.
            return SE9IOHelper.GetCachePath( "CharacterShot.png");
        }
    }
    public void TakePhoto( ICharacter character, string text, int width, int height, string filename, System.Action<Texture2D> onFinish = null)
    {        
        StartCoroutine(
            _TakePhoto( character, text, width, height, filename, onFinish)
        );
    }

    public bool SendPhotoViaLine()
    {
        bool success = false;
        if ( HSPLine.IsInstalled() )
        {
            success = HSPLine.SendImageMessage(photoPath);
        }
        // False when HSPLine is not installed or the send reports failure.
        return success;
    }

    public IEnumerator _TakePhoto( ICharacter character, string text, int width, int height, string filename, System.Action<Texture2D> onFinish = null)
    {
        Instance.polaroidCamera.gameObject.SetActive(true);
        yield return new WaitForSeconds (0.1f);

        //seems to be a mysterious bug, texturestudio needs few frames to catch up with characters
        characterSprite.SetModel(character, true);
        // Together with the first delay, the render waits 0.4 seconds after activation.
        yield return new WaitForSeconds (0.3f);

        label.text = text;
        Texture2D tex = SE9IOHelper.RenderCameraToImage(polaroidCamera.camera, width, height, filename);
        yield return new WaitForSeconds (0.1f);
        Instance.polaroidCamera.gameObject.SetActive(false);
        
        if(tex != null && onFinish != null){
            onFinish(tex);
        }
    }
}
