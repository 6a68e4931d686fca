/*
 * Drives one pooled firework sprite that plays its animation once and wraps horizontally as the
 * view scrolls. OnGetFromPool caches the scroll and firework managers and resets state. Set loads
 * the animation from a downloaded asset bundle, and SetAnimation starts it after a random delay
 * and then sets isLoad. While isLoad is set, Update classifies each frame's scroll direction and
 * calls Relocation when the firework reaches the manager's left or right position. When the
 * animation ends, Save hands the controller back to FireworkManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FireworkController : MonoBehaviour{
	public const float MINIMUM_SCROLL = 5;
	public enum SCROLL_STATE{
		none,
		left,
		right,
	}
	
	public GameObject ssSpriteObject;
	float beforScreenX;
	LSScrollManager scrollManager;
	SCROLL_STATE scrollState = SCROLL_STATE.none;
    Transform parentTrans;
    Renderer spriteRenderer;
    MeshFilter meshFilter;

    public Firework firework {get;set;}
    bool isLoad;
	FireworkManager fireworkManager;

    

    private void OnGetFromPool()
    {
        scrollManager = LSScrollManager.Instance;
        fireworkManager = FireworkManager.Instance;
        spriteRenderer = ssSpriteObject.renderer;
        meshFilter = spriteRenderer.GetComponent<MeshFilter>();
        isLoad = false;

        SsSprite ss = ssSpriteObject.GetComponent<SsSprite>();
        if (ss != null)
        {
            ss.mulColor = Color.white;
        }
    }

	// Update is called once per frame
	void Update () {
		// Nothing runs until SetAnimation has started playback, and Save turns it off again.
		if(isLoad){
            if (parentTrans == null)
            {
                parentTrans = this.transform.parent.transform;
            }
			// Dead zone of MINIMUM_SCROLL: with a previous bound of 100, a current bound of 110
			// gives right, 103 gives none and 90 gives left.
			if(beforScreenX < scrollManager.LeftLocalBoundX - MINIMUM_SCROLL){
				scrollState = SCROLL_STATE.right;
			}else if(beforScreenX > scrollManager.LeftLocalBoundX + MINIMUM_SCROLL){
				scrollState = SCROLL_STATE.left;
			}else{
				scrollState = SCROLL_STATE.none;
			}
			
			beforScreenX = scrollManager.LeftLocalBoundX;

            float spriteWidth;

            var meshBounds = meshFilter.sharedMesh.bounds;
            var meshBoundsSize = meshBounds.size;
            spriteWidth = meshBoundsSize.x;

            if (scrollState != SCROLL_STATE.none)
            {
                var fireworkTransformPosition = transform.localPosition;

                if (fireworkTransformPosition.x >= fireworkManager.RightPositionX || transform.localPosition.x <= fireworkManager.LeftPositionX)
                {
                    Relocation();
                }
            }
		}
	}
    public void Set(Firework item)
    {
        firework = item;
        // Needs OnGetFromPool to have cached scrollManager. Setting the baseline here keeps the
        // first Update from reading a stale jump. If the bundle is missing or not downloaded, no
        // animation starts and isLoad stays false.
        beforScreenX = scrollManager.LeftLocalBoundX;

        var bundle = LSGameManager.GameContext.AssetBundleData.Get(firework.AssetBundleId);

        if (bundle != null && bundle.IsDownloaded())
        {
            var anim = bundle.AssetBundleRef.GetSsAnimation(item.ResourceName + "_ssa");

            StartCoroutine(SetAnimation(anim));
        }
    }

    public IEnumerator SetAnimation(SsAnimation anim)
    {
        SsSprite ss = ssSpriteObject.GetComponent<SsSprite>();

        if (ss == null)
        {
            ss = NGUITools.AddChild<SsSprite>(ssSpriteObject);
        }

        ss.Animation = anim;
        ss.PlayCount = 1;
        ss.AnimFrame = 0;
        // Plays once, then returns the controller through Save.
        ss.AnimationFinished = (_) => {
            Save();
        };
        ss.Pause();

        // Start times vary by up to 3 seconds; isLoad is set only after this wait, so Update
        // ignores the firework while it is paused.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 3f));
        ss.Play();
        isLoad = true;
    }
	
	
	public void Relocation(){

        var position = transform.localPosition;

        float newX = position.x;

		if(scrollState == SCROLL_STATE.right){

            // Wraps to the right edge and carries the overshoot. With LeftPositionX -1000,
            // RightPositionX 1000 and x -1020, the error is 20 and newX is 980, which is then
            // capped at the right section position.
            float positionError = Mathf.Max(0, fireworkManager.LeftPositionX - newX);

            newX = fireworkManager.RightPositionX - positionError;

            float sectionX = LSSectionManager.Instance.RightSectionLocalPositonX;
            if (sectionX < newX)
            {
                newX = sectionX;
            }
		}
		else if(scrollState == SCROLL_STATE.left){
			
			// Mirror case with the same bounds: x 1030 gives an error of 30 and newX -970.
			float positionError = Mathf.Max(0, newX - fireworkManager.RightPositionX); 
            
			newX = fireworkManager.LeftPositionX + positionError;
            
            float sectionX = LSSectionManager.Instance.LeftSectionLocalPositonX;
            // Never placed beyond the leftmost section.
            if (sectionX > newX)
            {
                newX = sectionX;
            }
		}

        transform.localPosition = new Vector3(newX, position.y, position.z);
	}
	
	public void Save(){
		fireworkManager.SaveFirework(this);
        isLoad = false;
	}
}
