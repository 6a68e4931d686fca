/*
 * Holds the inspector-assigned parts of one loading overlay, which LoadingAnimation shows, hides
 * and fills in.
 */
using UnityEngine;

public class LoadingAnimationParameter : MonoBehaviour
{
    public ProgressBar progressBar;
    public LSUILabel title;
    public LSUILabel subTitle;
    public GameObject lewis;
    public LSUILabel message;
    public UISysFontLabel sysFontMessage;
    public LoadingTipMessage tipsMessage;
    public UISprite mask;
}
