/*
 * Runs a bird that crosses the screen at intervals and can be tapped for a reward. Start picks the
 * tap camera and the first Feather icon, then schedules MoveBird after showTimeInterval seconds.
 * MoveBird puts the bird at the right scene limit and sends it flying. A tap passes the bird's
 * position to the icon and sends the bird off up and to the left. Leaving through the left limit,
 * or going off screen after a tap, stops the bird and schedules the next crossing.
 */
using UnityEngine;

[RequireComponent(typeof(ScreenRaycaster))]
public class Bird : MonoBehaviour
{
    // Private fields
    private bool canBeTapped = true;
    private LSIcon linkedIcon = null;

    // Public fields
    public string raycasterCameraTag = "Camera3D";
    /// <summary>
    /// Delay in seconds for every Invoke of MoveBird; 60 * 2 gives 120 seconds between appearances.
    /// </summary>
    public float showTimeInterval = 60 * 2;

    public float speed;
    public float escapeSpeed;

    public Vector2 direction;

    public Vector3 spawnOffsetPosition;
    public Vector3 offScreenPosition;

    void Start()
    {
        Camera raycasterCam = GameObject.FindWithTag(raycasterCameraTag).GetComponent<Camera>();
        ScreenRaycaster screenRaycaster = GetComponent<ScreenRaycaster>();

        if(raycasterCam != null)
            screenRaycaster.Cameras = new[] { raycasterCam };
        else
            SE9Logger.LogDebug(gameObject.name + " : camera object is null !!");

        GameObject[] iconObjectList = GameObject.FindGameObjectsWithTag("Icon");

        if (iconObjectList.Length > 0)
        {
            foreach (GameObject iconObject in iconObjectList)
            {
                var possibleTargetIcon = iconObject.GetComponent<LSIcon>();
                
                // Only the first tagged object whose LSIcon is a Feather icon is linked; without
                // one, taps on the bird do nothing.
                if (possibleTargetIcon != null && possibleTargetIcon.CompareIcon(IconType.Feather))
                {
                    linkedIcon = possibleTargetIcon;
                    break;
                }
            }
        }
        else
        {
            SE9Logger.LogDebug(gameObject.name + " no linked icon was found !");
        }
        
        Invoke("MoveBird", showTimeInterval);
    }

    void MoveBird()
    {
        GameObject screenBorderRight = GameObject.FindWithTag("SceneLimitRight");

        if (screenBorderRight != null)
        {
            Vector3 birdOffPosition = screenBorderRight.transform.localPosition;
            birdOffPosition.z = transform.localPosition.z;

            transform.localPosition = birdOffPosition + spawnOffsetPosition;
        }

        // Normalizing leaves speed as the only scale: direction (-2, 0) with speed 5 gives
        // velocity (-5, 0, 0).
        rigidbody.velocity = direction.normalized * speed;
        canBeTapped = true;
    }
    
    void OnTap(Gesture g) {
        // Ignores taps during the escape and taps whose raycast hit a different collider.
        if(!canBeTapped || g.Hit.collider != collider)
            return;
        
        if(linkedIcon != null)
        {
            canBeTapped = false;

            linkedIcon.SendMessageUpwards("ProcessFromPosition", transform.localPosition,
                                          SendMessageOptions.DontRequireReceiver);
            // (-1, 1) normalizes to about (-0.707, 0.707), so an escapeSpeed of 10 gives roughly
            // (-7.07, 7.07).
            rigidbody.velocity = new Vector2(-1, 1).normalized * escapeSpeed;
            Invoke("MoveBird", showTimeInterval);
        }
    }

    void StoreItem()
    {
        LSGameManager.GameContext.Street.PlayerItems.IncrementItem(15, 1);
    }

    void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("SceneLimitLeft"))
        {
            rigidbody.velocity = Vector3.zero;
            Invoke("MoveBird", showTimeInterval);
        }
    }

    void OnBecameInvisible()
    {
        // Only an escaping bird, marked by canBeTapped being false, is parked at
        // offScreenPosition; the pending MoveBird is cancelled before rescheduling so that a
        // single timer runs.
        if(!canBeTapped)
        {
            rigidbody.velocity = Vector3.zero;
            transform.localPosition = offScreenPosition;

            CancelInvoke("MoveBird");
            Invoke("MoveBird", showTimeInterval);
        }
    }
}
