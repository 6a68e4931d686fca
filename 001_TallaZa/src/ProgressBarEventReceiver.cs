/*
 * Animates a progress bar in response to ProgressBarNotificationCenter events. Start finds the
 * ProgressBar and UIPanel, hides the object if hideAtStart is set, and subscribes one handler by
 * type: WaterWheel listens for FillBucket, while Tree, Flower, Mushroom and Stone listen for
 * EntityTapped. Either event shows the bar and runs FullIncrease, which drives the bar from start
 * to end, optionally hides it, then sends each configured message. OnDestroy removes the
 * subscription.
 */
using UnityEngine;
using System.Collections;

using System;

public class ProgressBarEventReceiver : MonoBehaviour
{

    public bool hideAtStart = true;
    public bool hideOnProgressEnd = true;

    public ProgressBarType type = ProgressBarType.WaterWheel;
    public  float start = 0.0f;
    public  float end;
    public  float time = 0.0f;
    public  bool force = false;
    /// <summary>
    /// Once the bar reaches end, each entry's target gets its message through SendMessage; entries
    /// with a null target are skipped.
    /// </summary>
    public EndProcessMessage[] endProcessMessages;

    ProgressBar pBar;
    UIPanel panel;
    /// <summary>
    /// True while FullIncrease runs. Deactivating the object stops its coroutines, so OnDisable
    /// clears it.
    /// </summary>
    bool filling = false;

    void Start()
    {
        pBar = this.GetComponent<ProgressBar>();

        if( pBar == null )
        {
            SE9Logger.LogWarning(this.gameObject.name + " no progress bar component found and you need it !");
        }

        panel = this.GetComponent<UIPanel>();
        if( panel == null )
        {
            SE9Logger.LogWarning(this.gameObject.name + " no panel could be found BAD !!!!!");
        }
        else
        {
            // Hiding at start happens only when a UIPanel was found.
            this.gameObject.SetActive( !hideAtStart );
        }

        RegisterEvent(); 
    }

    void RegisterEvent()
    {
        switch( type )
        {
            case ProgressBarType.WaterWheel:
                ProgressBarNotificationCenter.OnFillBucket += OnFillBucketEvent;
                break;

            case ProgressBarType.Tree:
            case ProgressBarType.Flower:
            case ProgressBarType.Mushroom:
            case ProgressBarType.Stone:
                ProgressBarNotificationCenter.OnEntityTapped += OnEntityTappedEvent;
                break;
        }
    }


    void UnregisterEvent()
    {
        switch( type )
        {

            case ProgressBarType.WaterWheel:
                ProgressBarNotificationCenter.OnFillBucket -= OnFillBucketEvent;
                break;

            case ProgressBarType.Tree:
            case ProgressBarType.Flower:
            case ProgressBarType.Mushroom:
            case ProgressBarType.Stone:
                ProgressBarNotificationCenter.OnEntityTapped -= OnEntityTappedEvent;
                break;
        }

    }

    void OnDestroy()
    {

        //unregister event
        UnregisterEvent();
    }

    void OnDisable()
    {
        filling = false;
    }

    //************************ event reception code ******************************
    IEnumerator FullIncrease()
    {
        
        filling = true;
        // Each fill restarts from start, then repeats the animated update every frame until
        // progressPercentage reaches end.
        pBar.progressPercentage = start ;
        while( pBar.progressPercentage < end )
        {
            pBar.ExecuteUpdateWithAnimation( start ,end , time , force);
            pBar.ExecuteFlashBackgroundAnimation(time, force);
            yield return null;
        }

        filling = false;
        if( hideOnProgressEnd )
        {
            this.gameObject.SetActive( false );
        }
        // Messages go out after the bar may already have been hidden.
        if( endProcessMessages.Length>0 )
        {
            ProcessMessage();
        }
    }

    void ProcessMessage()
    {
        foreach( EndProcessMessage endProcessMessage in endProcessMessages )
        {
            if( endProcessMessage.target != null )
            {
                endProcessMessage.target.SendMessage( endProcessMessage.message );
            }
        }
    }
    void OnFillBucketEvent( LSPanel panel )
    {
        // The object is activated first because Unity cannot start coroutines on an inactive
        // object.
        this.gameObject.SetActive( true );

        //launch the coroutine !!!
        if( !filling )
        {
            StartCoroutine("FullIncrease");
        }
       
        // The given panel is hidden whether or not a new fill started.
        if( panel != null)
        {
            panel.Hide();
        }
    }

    void OnEntityTappedEvent(ProgressBarType type, Vector3 anchor)
    {
        SE9Logger.LogDebug("called progress bar : " + type + " at position :" + anchor );

        // Ignores taps for other bar types and taps while this bar is shown, so a running fill is
        // neither restarted nor moved.
        if( this.type != type || this.gameObject.activeSelf )
        {
            return;
        }

        // Places the bar at the tapped entity's anchor.
        this.transform.position = anchor;
        this.gameObject.SetActive( true );

        //launch the coroutine !!!
        StartCoroutine("FullIncrease");

    }
}

/// <summary>
/// Serializable so target and message pairs can be edited as an array in the inspector.
/// </summary>
[Serializable]
public class EndProcessMessage
{
    public ProcessMessageListener target;
    public string message;
}
