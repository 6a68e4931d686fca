/*
 * Chooses and loads the splash background that fits the screen shape. SetTexture picks whichever
 * of the ratios 1.775 and 1.5 is closer to the screen's width over height, and sets the UIStretch
 * base size to 1136×640 or 960×640. It then loads the matching language texture and restretches.
 * It runs in Start and on each OnInstancePlayerGameInfomationd until OnDestroy unsubscribes.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class SplashSizeAdjustment : MonoBehaviour
{
    public TextureLoader texLoader;
    public BackGroundTextures splashPaths;

    float iphone5DisplayRatio = 1.775f;
    float iphone4DisplayRatio = 1.5f;

    static readonly Vector2 iphone5Size = new Vector2(1136f, 640f);
    static readonly Vector2 iphone4Size = new Vector2(960f, 640f);
    
    void Start()
    {
        if (texLoader == null)
        {
            texLoader = this.GetComponent<TextureLoader>();
        }

        SetTexture();
        if (LSGameManager.Instance != null)
        {
            LSGameManager.Instance.OnInstancePlayerGameInfomationd += SetTexture;
        }
    }

    private void SetTexture()
    {
        float displayRatio = (float)Screen.width / (float)Screen.height;
        // The object needs a UIStretch as well as the required UITexture.
        UIStretch stretch = this.gameObject.GetComponent<UIStretch>();

        LSTextureTools.CurrentSize size;
        // Example: 1334×750 gives 1.779, which is 0.004 from 1.775 and 0.279 from 1.5, so Iphone5.
        // 1024×768 gives 1.333, which is closer to 1.5, so Iphone4.
        if (Mathf.Abs(displayRatio - this.iphone5DisplayRatio) < Mathf.Abs(displayRatio - this.iphone4DisplayRatio))
        {
            size = LSTextureTools.CurrentSize.Iphone5;
            stretch.initialSize = iphone5Size;
        }
        else
        {
            size = LSTextureTools.CurrentSize.Iphone4;
            stretch.initialSize = iphone4Size;
        }

        string loadPath = LSTextureTools.CurrentLangTexturePath(this.splashPaths, size);
        this.texLoader.texturePath = loadPath;
        this.texLoader.LoadTexture();
        this.texLoader.loadOnEnable = true;
        stretch.ReStretch();
    }

    void OnDestroy()
    {
        if (LSGameManager.Instance != null)
        {
            LSGameManager.Instance.OnInstancePlayerGameInfomationd -= SetTexture;
        }
    }
}
