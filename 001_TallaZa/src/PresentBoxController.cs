/*
 * Covers a building with a present box while it is being built: ShowPresentBox parents the box to
 * the target, hides the target's sprites and UI, and resizes the target's BoxCollider to the
 * scaled box. HidePresentBox stops the box animation, restores the saved collider size and centre,
 * and shows the building again. The box's measured animation height is kept so that other code can
 * size backgrounds with TryGetAnimationHeight, and it resets to unknown when the animation stops.
 */
using UnityEngine;

/// <summary>
/// 建ぺいのぷれぜんとぼっくすの制御します
/// </summary>
public class PresentBoxController : MonoBehaviour {

    /// <summary>
    /// 訪問したコンポーネント
    /// </summary>
    public GameObject Target { get; private set; }

    /// <summary>
    /// ぷれぜんとぼっくすのスプライトアニメー使用のコンポーネント
    /// </summary>
    private SsSprite presentBoxSprite;

    /// <summary>
    /// 相対位置
    /// </summary>
    private readonly Vector3 locationOffset = new Vector3(7, 0, -1);

    /// <summary>
    /// 倍率
    /// </summary>
    public Vector3 scaleAdjust;

    /// <summary>
    /// Two possible scales for the box: a premium gacha prize gets the larger one, and every other
    /// building, including pins, gets the smaller one.
    /// </summary>
    private Vector3 presentBoxScale = new Vector3(0.7f, 0.7f, 0.7f);
    private Vector3 presentBoxGachaScale = new Vector3(0.95f, 0.95f, 0.95f);

    private BoxCollider parentCollider;
    /// <summary>
    /// A zero size means that no collider is currently saved; HidePresentBox checks this before it
    /// restores anything.
    /// </summary>
    private Vector3 bkColliderSize = Vector3.zero;
    private Vector3 bkColliderCenter = Vector3.zero;

    private float animationHeight = -1;
    
    void Awake() {
        this.presentBoxSprite = this.GetComponent<SsSprite>();
        // Playback is held back until StartAnimation is called.
        this.presentBoxSprite.PlayAtStart = false;
    }

    public void SetAnimation(SsAnimation animation){
        this.presentBoxSprite.Animation=animation;

        
        if ( presentBoxSprite.renderer!=null ) { 
            // Records the sprite's height at unit scale, by dividing its world bounds height by
            // the lossy y scale.
            animationHeight = presentBoxSprite.renderer.bounds.size.y/presentBoxSprite.transform.lossyScale.y;
        }
    }

    public void ShowPresentBox(GameObject target,bool isPin=false) {

        this.Target = target;

        // A target that is not a pin must carry a BuildingController and a BuildingIconController;
        // its icon is hidden as well.
        if(!isPin) {
            BuildingController bc = this.Target.GetComponent<BuildingController>();
            PlayerBuilding pb = bc.PlayerBuildingData;
            if(pb!=null && pb.IsPremiumGachaPrize) {
                this.scaleAdjust = this.presentBoxGachaScale;
            } else {
                this.scaleAdjust = this.presentBoxScale;
            }


            BuildingIconController control = this.Target.GetComponent<BuildingIconController>();
            control.VisibleIcon(false);
        }
        else {
            this.scaleAdjust = this.presentBoxScale;
        }

        // This runs before the box is parented under the target, so the box's own renderer is not
        // among those hidden.
        VisibleBuilding(false);

        this.gameObject.layer = this.Target.layer;
        this.transform.parent = this.Target.transform;
        this.transform.localScale = this.scaleAdjust;
        this.transform.localPosition = this.locationOffset;

        this.parentCollider = this.Target.collider as BoxCollider;
        if ( parentCollider!=null ) {
            bkColliderSize = parentCollider.size;
            bkColliderCenter = parentCollider.center;
            var thisCollider = this.gameObject.GetOrAddComponent<BoxCollider>();
            // The target's collider is resized to the box's own collider, which is auto-fitted on
            // add, times the scale; with a scale of 0.7 and a box collider of height 100, the new
            // height is 70.
            parentCollider.size = new Vector3(thisCollider.size.x*scaleAdjust.x,
                                              thisCollider.size.y*scaleAdjust.y,
                                              thisCollider.size.z*scaleAdjust.z );

            // The centre sits at half the height, so the collider's bottom edge lines up with the
            // target's origin.
            parentCollider.center = new Vector3(0.0f,parentCollider.size.y/ 2.0f ,0);

            Destroy( thisCollider );
        }


    }

    /// <summary>
    /// ぷれぜんとぼっくすを非表示
    /// </summary>
    public void HidePresentBox() {
        //オープンアニメーション停止
        StopAnimation();

        // The saved size is zeroed after it is restored, so a second call does not overwrite the
        // collider with stale values.
        if ( bkColliderSize != Vector3.zero ) {
            parentCollider.size = bkColliderSize;
            parentCollider.center = bkColliderCenter;
            bkColliderSize = Vector3.zero;
        }
        VisibleBuilding(true);
    }

    /// <summary>
    /// 施設自体の表示しているか
    /// </summary>
    /// <param name="visible">表示している場合はtrue<see cref="System.Boolean"/> </param>
    public void VisibleBuilding(bool visible) {
        
        var ls   = this.Target.GetComponentsInChildren<SsSprite>();
        if ( ls!=null ) {
            foreach( var l  in ls ) {
                var renderer  = l.GetComponent<MeshRenderer>();
                renderer.enabled = visible;
            }
        }
        
        var uis  = this.Target.GetComponentsInChildren<UISprite>();
        if ( uis!=null ) {
            foreach( var ui in uis ) {
                ui.enabled = visible;
            }
        }
        
        var uitxs  = this.Target.GetComponentsInChildren<UITexture>();
        if ( uitxs!=null ) {
            foreach( var uitx in uitxs ) {
                uitx.enabled = visible;
            }
        }
        

    }
    /// <summary>
    ///開封アニメーション開始
    /// </summary>
    public void StartAnimation() {

        this.presentBoxSprite.enabled = true;
        this.presentBoxSprite.PlayCount = 0;
        this.presentBoxSprite.Play();
    
    }

    /// <summary>
    /// 開封中アニメーション強制終了
    /// </summary>
    public void StopAnimation() {
       this.presentBoxSprite.enabled = false;
       this.presentBoxSprite.ResetAnimationStatus();
       // Setting the height back to -1 makes TryGetAnimationHeight fail until SetAnimation
       // measures it again.
       animationHeight = -1;
    }

    public bool TryGetAnimationHeight(out float height)
    {
        height = 0.0f;
        if (animationHeight < 0.0f) {
            return false;
        }
        height = animationHeight;
        return true;
    }
}
