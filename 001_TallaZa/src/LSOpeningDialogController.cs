/*
 * Steps through the opening's dialog lines, pausing and resuming the scene's animations between
 * them. Initialize loads the dialog asset and hides the portraits and background.
 * SetAnimationTiming then freezes all animations and asks ShowConversation for the next line.
 * ShowConversation either finishes the line still being typed, or shows the entry at
 * conversationId and advances it. At certain ids it also restarts the animations and raises a flag
 * that holds back further lines until the matching timing clears it.
 */
using UnityEngine;

public class LSOpeningDialogController : MonoBehaviour
{

    public SsSprite lewisSsSprite;
    public SsSprite aliceSsSprite;

    public GameObject dialogBackground;

    public LSOpeningAutoType typer;
    public int testId;

    private OpeningDialogData dialog;

    public Animation alice_sit;
    public Animation alice_wait;

    public Animation doll_wait;
    public Animation doll_walk;
    public Animation lewis_stick;

    public SsSprite doll_walk_sprite; 

    public GameObject Arrow;

    /// <summary>
    /// Index of the next entry in dialog.dialogs; it starts at 0 and rises by one for each line
    /// shown.
    /// </summary>
    private int conversationId;
    /// <summary>
    /// Each of these four flags is set when its animation run starts at id 2, 3, 16 or 17, and is
    /// cleared by one timing in SetAnimationTiming; while any is true, ShowConversation shows
    /// nothing.
    /// </summary>
    private bool isLewisNearFromAlice = false;
    private bool isAliceWakeUp = false;
    private bool isWindowOpening = false;
    private bool isLewisWalkingToWindow = false;

    public void Initialize()
    {
        dialog = Resources.Load("AssetFile/OpeningDialogAsset") as OpeningDialogData;
        if (dialog == null)
        {
            SE9Logger.LogDebug("Dialog asset file not found");
        }

        doll_walk_sprite = doll_wait.gameObject.GetComponent(typeof(SsSprite)) as SsSprite;
        
        lewisSsSprite.Play();
        aliceSsSprite.Play();

        lewisSsSprite.gameObject.SetActive(false);
        aliceSsSprite.gameObject.SetActive(false);
        dialogBackground.SetActive(false);
    }

    /// <summary>
    /// Pairs each timing with the run it ends: BeforeAliceWakeup ends the run started at id 2,
    /// AliceAwakeEnd the one at 3, BeforeWindowOpen the one at 16 and WindowOpengEnd the one at 17.
    /// </summary>
    private void SetAnimationTiming(OpeningAnimationTiming timing)
    {
        switch (timing)
        {
            case OpeningAnimationTiming.Start:
                StopAnimation();
                ShowConversation();
                // Only the Start timing also shows the dialog background.
                dialogBackground.SetActive(true);
                break;
            case OpeningAnimationTiming.BeforeAliceWakeup:
                isLewisNearFromAlice = false;
                StopAnimation();
                ShowConversation();
                break;
            case OpeningAnimationTiming.AliceAwakeEnd:
                isAliceWakeUp = false;
                StopAnimation();
                ShowConversation();
                break;
            case OpeningAnimationTiming.BeforeWindowOpen:
                isLewisWalkingToWindow = false;
                StopAnimation();
                ShowConversation();
                break;
            case OpeningAnimationTiming.WindowOpengEnd:
                isWindowOpening = false;
                StopAnimation();
                ShowConversation();
                break;
            default:
                break;
        }
    }

    private void ControllAnimationByConversationTiming(int id)
    {
        SE9Logger.LogDebug("animation id:" + id);
    }

    private void ShowConversation()
    {
        // While an animation run is in progress, a call shows no line and hides the arrow.
        if (isLewisNearFromAlice || isAliceWakeUp || isWindowOpening || isLewisWalkingToWindow)
        {
            Arrow.SetActive(false);
            return;
        }
        // Except before the first line, a call that arrives mid-typing only completes the current
        // line; the next call advances.
        if(conversationId != 0)
        {
            if(!typer.IsTypeFinished)
            {
                typer.ForceFinishTyping();
                return;
            }
        }

        // These ids still show their own line below; the flag only holds back the line after it.
        // Example: at id 2 the animations resume, entry 2 is shown and the id becomes 3, and entry
        // 3 waits until BeforeAliceWakeup clears the flag.
        if(conversationId == 2)
        {
            PlayAnimation();
            isLewisNearFromAlice = true;
        }
        if(conversationId == 3)
        {
            PlayAnimation();
            isAliceWakeUp = true;
        }
        if(conversationId == 16)
        {
            
            PlayAnimation();
            isLewisWalkingToWindow = true;
        }
        if(conversationId == 17)
        {
            PlayAnimation();
            isWindowOpening = true;
        }

        // Id 21 ends the dialog: it resumes the animations and returns before showing or
        // advancing, so later calls repeat this branch.
        if (conversationId == 21)
        {
            PlayAnimation();
            Arrow.SetActive(false);
            return;
        }

        // The entry's id must equal its list position; otherwise the localization key "null text"
        // is used in place of its text.
        var line = Localization.instance.Get(dialog.dialogs[conversationId].id == conversationId ? dialog.dialogs[conversationId].text : "null text");
        var nara = characters_id.None;

        // A Story narrator stays None, which hides both portraits.
        switch (dialog.dialogs[conversationId].narator)
        {
            case NarationDialogData.NaratorType.Alice:
                nara = characters_id.Alice;
                break;
            case NarationDialogData.NaratorType.Lewis:
                nara = characters_id.Lewis;
                break;
            default:
                break;
        }

        ShowCharacter(nara);
        typer.ShowText(line, nara);

        conversationId++;
    }

    private void StopAnimation()
    {
        ChangeAllAnimationSpeed(0f);
    }

    private void PlayAnimation()
    {
        ChangeAllAnimationSpeed(1f);
    }

    /// <summary>
    /// Speed 0 freezes every state of these Animation components and 1 runs them at normal rate;
    /// the first is this object's own animation component.
    /// </summary>
    private void ChangeAllAnimationSpeed(float speed)
    {
        ChangeAnimationSpeed(animation, speed);
        ChangeAnimationSpeed(alice_sit, speed);
        ChangeAnimationSpeed(alice_wait, speed);
        ChangeAnimationSpeed(doll_wait, speed);
        ChangeAnimationSpeed(doll_walk, speed);
        ChangeAnimationSpeed(lewis_stick, speed);
    }

    private void ChangeAnimationSpeed(Animation anime, float speed)
    {
        foreach (AnimationState action in anime)
        {
            action.speed = speed;
        }
    }


    private void ShowCharacter(characters_id narator)
    {
        bool isShowLewis = false;
        bool isShowAlice = false;
        switch (narator)
        {
            case characters_id.None:
                isShowLewis = false;
                isShowAlice = false;
                break;
            case characters_id.Alice:
                isShowAlice = true;
                isShowLewis = false;
                break;
            case characters_id.Lewis:
                isShowLewis = true;
                isShowAlice = false;
                break;
            default:
                break;
        }

        lewisSsSprite.gameObject.SetActive(isShowLewis);
        aliceSsSprite.gameObject.SetActive(isShowAlice);
    }

}
