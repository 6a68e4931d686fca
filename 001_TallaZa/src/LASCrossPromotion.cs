using UnityEngine;

public partial class LASCrossPromotion
{
    private const string gameObjectName = "LASCrossPromotion_";
    private static int staticIdentifier;

    /// <summary>
    /// The identifier of LASCrossPromotion object.
    /// </summary>
    public string identifier { get; private set; }

    /// <summary>
    /// The publisherId of LASCrossPromotion object.
    /// </summary>
    public string publisherId { get; private set; }

    /// <summary>
    /// The orientation of LASCrossPromotion object.
    /// </summary> 
    public LineAdsSdk.Orientation orientation { get; private set; }

    /// <summary>
    /// The creative id of LASCrossPromotion object.
    /// </summary> 
    public string mId { get; private set; }

    /// <summary>
    /// The read status of LASCrossPromotion object.
    /// </summary> 
    public bool isReady { get { return LineAdsSdk.GetIsReadyInternal(this); } }

    public LASCrossPromotion(string mId, string publisherId, LineAdsSdk.Orientation orientation = LineAdsSdk.Orientation.Portrait)
    {
        this.mId = mId;
        this.publisherId = publisherId;
        this.orientation = orientation;
        // The identifier is the listener GameObject's name and also the key sent to every native
        // call, so it must be unique per instance. With the counter at 0 and then 1, two instances
        // get "LASCrossPromotion_0" and "LASCrossPromotion_1".
        identifier = gameObjectName + staticIdentifier;
        GameObject go = new GameObject(identifier);
        // The constructor needs LineAdsManager.instance, because the listener object is parented
        // under its transform.
        go.transform.parent = LineAdsManager.instance.transform;
        LASCrossPromotionEventListener eventListener = go.AddComponent<LASCrossPromotionEventListener>();
        eventListener.SetupOwner(this);
        // The counter is incremented only after the listener exists, so the name just used is the
        // value before the increment. It is never reset, so names are not reused while the static
        // field lives.
        staticIdentifier++;
    }

    /// <summary>
    /// Starts the loading process of the CrossPromotion object.
    /// </summary> 
    public void Load()
    {
        LineAdsSdk.LoadCrossPromotionInternal(this);
    }

    /// <summary>
    /// Present cross promotion
    /// </summary> 
    public void Present()
    {
        LineAdsSdk.PresentCrossPromotionInternal(this);
    }
}

public partial class LASCrossPromotion
{

    /// <summary>
    /// An event handler gets called when CrossPromotion is loaded successful.
    /// </summary>
    /// <param name="crossPromotion">A LASCrossPromotion object associated with the event.</param>
    public delegate void LoadFinishDelegate(LASCrossPromotion crossPromotion);

    /// <summary>
    /// An event handler gets called when CrossPromotion is loaded failed.
    /// </summary>
    /// <param name="crossPromotion">A LASCrossPromotion object associated with the event.</param>
    /// <param name="error">error message.</param>
    public delegate void LoadFailDelegate(LASCrossPromotion crossPromotion, string error);

    /// <summary>
    /// An event handler gets called after CrossPromotion is dismissed.
    /// </summary>
    /// <param name="crossPromotion">A LASCrossPromotion object associated with the event.</param>
    public delegate void DismissDelegate(LASCrossPromotion crossPromotion);

    /// <summary>
    /// Called when load cross promotion finish
    /// </summary>
    public event LoadFinishDelegate OnLoadFinish;

    /// <summary>
    /// Called when load cross promotion fail
    /// </summary>
    public event LoadFailDelegate OnLoadFail;

    /// <summary>
    /// Called when cross promotion dismiss
    /// </summary>
    public event DismissDelegate OnDismiss;

    /// <summary>
    /// Internal use only.
    /// </summary> 
    /// <description><para>You should not call this method.</para></description>
    public void OnLoadFinishInternal()
    {
        // If nothing is subscribed, the event is dropped. It is not kept for a handler added
        // later.
        if (OnLoadFinish != null)
        {
            OnLoadFinish(this);
        }
    }

    /// <summary>
    /// Internal use only.
    /// </summary> 
    /// <description><para>You should not call this method.</para></description>
    public void OnLoadFailInternal(string error)
    {
        if (OnLoadFail != null)
        {
            OnLoadFail(this, error);
        }
    }

    /// <summary>
    /// Internal use only.
    /// </summary> 
    /// <description><para>You should not call this method.</para></description>
    public void OnDismissInternal()
    {
        if (OnDismiss != null)
        {
            OnDismiss(this);
        }
    }

    /// <summary>
    /// remove gameobject and related resources associated with this object.
    /// </summary>
    public void Clean()
    {
        // GameObject.Find matches by name and returns only active objects. If the listener object
        // is destroyed or inactive, Clean does nothing.
        GameObject go = GameObject.Find(identifier);
        if (go != null)
        {
            LASCrossPromotionEventListener eventListener = go.GetComponent<LASCrossPromotionEventListener>();
            eventListener.Clean();
        }
    }
}
