/*
 * Extends the auto-typer for the opening: a line shown with a narrator also picks which speech
 * balloon is visible and starts that narrator's speaking sound, and forcing the typing to finish
 * stops that sound.
 */
using UnityEngine;

public class LSOpeningAutoType : LSAutoType
{
    public GameObject leftBallon;
    public GameObject rightBallon;

    public GameObject background;

    void Start()
    {
        background.transform.localScale = new Vector3(900, 200, 1);
    }

    public void ShowText(string text,characters_id narator)
    {
        ShowText(text);

        switch(narator)
        {
            case characters_id.Alice:
                leftBallon.SetActive(false);
                rightBallon.SetActive(true);
            break;
            case characters_id.Lewis:
                leftBallon.SetActive(true);
                rightBallon.SetActive(false);
            break;
            // Other narrators, such as None, leave both balloons as they were.
            default:
            break;
        }

        SoundManager.Instance.StartNPCSpeaking(narator);
    }

    public override void ForceFinishTyping()
    {
        base.ForceFinishTyping();
        SoundManager.Instance.StopNpcSpeaking();
    }

}
