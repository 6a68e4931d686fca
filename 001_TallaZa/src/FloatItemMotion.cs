/*
 * Shows an image with an optional text label that slides up or down by MoveHeight at MoveSpeed,
 * then hides itself. Awake finds or creates the child sprite, looks up an optional label and
 * deactivates the object. Each StartFloatMotion path lays out the children and works out start and
 * end heights from a target. It then activates the object and hands the tween to MoveMotion, and
 * the tween's onFinished deactivates it again. StartFloatMotionAndWait does the same as a
 * coroutine that ends when the tween stops.
 */
using UnityEngine;
using System.Collections;

public class FloatItemMotion : MonoBehaviour
{
    public float MoveSpeed = 100;
    public float MoveHeight = 100;
    public enum Direction
    {
        Up,
        Down,
    }

    public Direction MoveDirection;

    private GameObject mImageObject;

    private GameObject mTextObject;

    private LSUILabel mTextLabel;

    private UISprite imageSprite;

    public string Text
    {
        get { return mTextLabel.text; }
        set
        {
            // Without a Text child the assignment is ignored.
            if (null != mTextLabel) mTextLabel.text = value;
        }
    }

    public ISpriteImage Image
    {
        set
        {
            // Unlike SetItemImage, this resizes the sprite to its pixel-perfect size.
            imageSprite.atlas = value.Atlas;
            imageSprite.spriteName = value.Name;
            imageSprite.MakePixelPerfect();
        }
    }

    public void SetItemImage(items_id itemId)
    {
        // Looks the item up by its numeric id in the game context's item table.
        Item item = LSGameManager.GameContext.Items.Get((int)itemId);
        imageSprite.atlas = item.Sprite.Atlas;
        imageSprite.spriteName = item.Sprite.Name;
    }

    private void Awake()
    {
        Transform trans = transform.Find("Image");
        if (trans)
        {
            mImageObject = trans.gameObject;
        }
        else
        {
            // When no Image child exists, a newly added child gets the sprite instead.
            mImageObject = NGUITools.AddChild(gameObject);
        }
        imageSprite = mImageObject.GetOrAddComponent<UISprite>();

        trans = transform.Find("Text");
        if (trans)
        {
            mTextObject = trans.gameObject;
            mTextLabel = mTextObject.GetComponent<LSUILabel>();
        }
        // Stays hidden until a motion activates it.
        gameObject.SetActive(false);
    }

    private void Reposition()
    {
        Transform imageTransform = mImageObject.transform;
        // Places the image left of centre and the label right of it, each offset by half its x
        // scale; an image scaled 40 wide sits at x -20.
        float imageLeftPadding = -imageTransform.localScale.x / 2f;
        imageTransform.localPosition = new Vector3(imageLeftPadding, 0, imageTransform.localPosition.z);
        if (mTextObject)
        {
            Transform textTransform = mTextObject.transform;
            float textLeftPadding = textTransform.localScale.x / 2f;
            textTransform.localPosition = new Vector3(textLeftPadding, 0, textTransform.localPosition.z);
        }
    }

    /// <summary>
    /// pTargetのポジションから一定距離数上下する
    /// </summary>
    public void StartFloatMotion()
    {
        StartFloatMotion(gameObject);
    }

    public void StartFloatMotion(GameObject pTarget)
    {
        Reposition();

        Vector3 targetPos = pTarget.transform.localPosition;
        // Only y comes from the target; x and z stay this object's own. Example: with target y 100
        // and MoveHeight 100, Down moves from 200 to 100.
        float startY = targetPos.y;
        float endY = targetPos.y + MoveHeight;
        if (MoveDirection == FloatItemMotion.Direction.Down)
        {
            startY = targetPos.y + MoveHeight;
            endY = targetPos.y;
        }

        Vector3 startPosition = new Vector3(transform.localPosition.x, startY, transform.localPosition.z);
        Vector3 endPosition = new Vector3(transform.localPosition.x, endY, transform.localPosition.z);
        StartFloatMotion(startPosition, endPosition);
    }

    public void StartFloatMotion(Vector3 pStartPosition, Vector3 pEndPosition)
    {
        gameObject.SetActive(true);
        UITweener uiTween = this.MoveMotion(gameObject, pStartPosition, pEndPosition);
        // Assignment replaces earlier handlers, so hiding the object is the only action on finish.
        uiTween.onFinished = tween => gameObject.SetActive(false);
    }

    /// <summary>
    /// モーションが終わるまで待つバージョン
    /// (コルーチンのまま終わる。yield return StartCoroutine()で使用のこと)
    /// </summary>
    public IEnumerator StartFloatMotionAndWait(GameObject pTarget)
    {
        Reposition();

        Vector3 targetPos = pTarget.transform.localPosition;
        float startY = targetPos.y;
        float endY = targetPos.y + MoveHeight;
        if (MoveDirection == FloatItemMotion.Direction.Down)
        {
            startY = targetPos.y + MoveHeight;
            endY = targetPos.y;
        }

        Vector3 startPosition = new Vector3(transform.localPosition.x, startY, transform.localPosition.z);
        Vector3 endPosition = new Vector3(transform.localPosition.x, endY, transform.localPosition.z);

        gameObject.SetActive(true);
        UITweener uiTween = this.MoveMotion(gameObject, startPosition, endPosition);
        uiTween.onFinished = tween => gameObject.SetActive(false);

        // Polls once per frame until the tween disables itself or is gone.
        while (uiTween != null && uiTween.enabled)
        {
            yield return null;
        }
    }

    /// <summary>
    /// オブジェクトの上下移動モーション
    /// </summary>
    private UITweener MoveMotion(GameObject pFloatItem, Vector3 pStartPosition, Vector3 pEndPosition)
    {
        pFloatItem.transform.localPosition = pStartPosition;
        Vector3 distance = pEndPosition - pStartPosition;
        // Duration is distance over speed: 100 units at MoveSpeed 100 take 1 second.
        float moveTime = distance.magnitude / MoveSpeed;
        return TweenPosition.Begin(gameObject, moveTime, pEndPosition);
    }
}
