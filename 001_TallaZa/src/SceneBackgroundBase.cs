using UnityEngine;

public abstract class SceneBackgroundBase : MonoBehaviour
{
    /// <summary>
    /// Extra width.
    /// </summary>
    [SerializeField]
    float extraWidth = 0;

    /// <summary>
    /// Cached transform.
    /// </summary>
    protected Transform cachedTrans;

    /// <summary>
    /// The left scroll object.
    /// </summary>
    protected Transform leftScroll;

    /// <summary>
    /// The right scroll object.
    /// </summary>
    protected Transform rightScroll;

    /// <summary>
    /// Last left sroll position.
    /// </summary>
    protected Vector3 lastLeftScrollPosition;

    /// <summary>
    /// Last right scroll position.
    /// </summary>
    protected Vector3 lastRightScrollPosition;
  
    #region NagationMethods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        cachedTrans = transform;

		// Tags are used here instead of LSGameManager references, so the background works in any
		// scene that has tagged scroll objects.
		GameObject leftObject = GameObject.FindWithTag("LeftScrollObject");
		if( leftObject == null )
		{
			Debug.LogWarning( "GameObject of tag LeftScrollObject not found." );
			// Disabling the component stops LateUpdate, but Start still runs when it was already
			// scheduled.
			enabled = false;
			return;
		}

		leftScroll = leftObject.transform;
		

		GameObject rightObject = GameObject.FindWithTag("RightScrollObject");
		if( rightObject == null )
		{
			Debug.LogWarning( "GameObject of tag RightScrollObject not found." );
			enabled = false;
			return;
		}
		rightScroll = rightObject.transform;
    }
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    protected virtual void Start()
    {
        // Takes a baseline from the initial positions so LateUpdate resizes only on real movement.
        Resize();
        lastLeftScrollPosition = leftScroll.localPosition;
        lastRightScrollPosition = rightScroll.localPosition;
    }

    /// <summary>
    /// Late update for every frame.
    /// </summary>
    void LateUpdate()
    {
        // check scroll position changed
        if (leftScroll.localPosition != lastLeftScrollPosition || rightScroll.localPosition != lastRightScrollPosition)
        {
            // Runs in LateUpdate so that tweened scroll positions set during Update are picked up
            // in the same frame.
            Resize();
            lastLeftScrollPosition = leftScroll.localPosition;
            lastRightScrollPosition = rightScroll.localPosition;
        }
    }

    /// <summary>
    /// Resize this instance (call from late update if scroll position changed).
    /// </summary>
    public void Resize()
    {
        float leftX, rightX;
        leftX = leftScroll.localPosition.x;
        rightX = rightScroll.localPosition.x;

        // Edges at -480 and 480 with extraWidth 40 give a width of 1000 and a center of 0.
        float width = rightX - leftX + extraWidth;
        float center = (leftX + rightX) / 2;

        this.OnResize(width, center);
    }

    /// <summary>
    /// Call on resize.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="center">Center X position.</param>
    protected abstract void OnResize(float width, float center);

    #endregion
}
