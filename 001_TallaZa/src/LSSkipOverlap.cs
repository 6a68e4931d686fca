/*
 * Skip control for the opening sequence; it is visible only while the sequence runs, and ends the
 * sequence when skipped.
 */
using UnityEngine;
using TallaZa;
using TallaZa.Data;
using EVVEVEX;

public class LSSkipOverlap : MonoBehaviour
{
    private UIPanel panel;
    private LSOpeningSequence openingSequence;
	// Use this for initialization
	void Awake ()
    {
        panel = GetComponent<UIPanel>();
        openingSequence = LSOpeningSequence.Instance;
	}

    public void OnSkip()
    {
        SE9Logger.LogDebug("SKIP!!!");
        LSOpeningSequence.Instance.OnSequenceHasEnded();
        // After the sequence has ended, the skip control deactivates itself.
        gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The panel is hidden with alpha instead of being deactivated, so Update keeps running and
        // can show it again when the sequence starts.
        if(openingSequence.InSession)
        {
            panel.alpha = 1;
        }
        else
        {
            panel.alpha = 0;
        }
	}
}
