/*
 * Shows an item sprite with an optional quantity and raises OnTweenFinished with itself when
 * LSAllTweenFinishNotifier reports that the tweens have finished. PopUp shows only the sprite and
 * label and floats the icon upward; Reset rewinds the tweens for reuse.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(LSAllTweenFinishNotifier))]
public class ItemIcon : MonoBehaviour
{
    public event Action<ItemIcon> OnTweenFinished;

    public UISprite itemSprite;

    public LSUILabel itemQuantityLabel;

    private TweenPosition tweenPosition;

    /// <summary>
    /// All tweeners on this object and its children, captured once in Awake. Reset and IsTweening
    /// use only this list, so tweeners added later are not covered.
    /// </summary>
    private UITweener[] tweens;

    void Awake()
    {
        this.tweens = GetComponentsInChildren<UITweener>();
        this.GetComponent<LSAllTweenFinishNotifier>().OnFinished += _ =>
        {
            if (this.OnTweenFinished != null)
            {
                this.OnTweenFinished(this);
            }
        };
    }

    /// <summary>
    /// A quantity of 0 or less, including the default -1, hides the label.
    /// </summary>
    public void SetItemImage(Item item, int quantity = -1)
    {
        this.itemSprite.atlas = item.Sprite.Atlas;
        this.itemSprite.spriteName = item.Sprite.Name;

        if (quantity > 0)
        {
            this.itemQuantityLabel.text = quantity.ToString();
            this.itemQuantityLabel.enabled = true;
        }
        else
        {
            this.itemQuantityLabel.enabled = false;
        }
    }

    public void ShowIcon()
    {
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every other child for the pop-up. The tween moves the icon 80 units up over 0.5
    /// seconds from its current local position, and onFinished replaces any earlier callback on
    /// that tween.
    /// </summary>
    public void PopUp(UITweener.OnFinished onFinished = null)
    {
        foreach (Transform child in this.transform)
        {
            if (child.gameObject == this.itemSprite.gameObject || child.gameObject == this.itemQuantityLabel.gameObject)
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
        this.tweenPosition = TweenPosition.Begin(this.gameObject, 0.5f, this.transform.localPosition + new Vector3(0, 80, 0));
        this.tweenPosition.onFinished = onFinished;
        this.tweenPosition.Play(true);
    }

    public void Reset()
    {
        for (int i = 0; i < this.tweens.Length; i++)
        {
            this.tweens[i].Reset();
        }
    }

    /// <summary>
    /// True while any cached tweener is still enabled.
    /// </summary>
    public bool IsTweening()
    {
        for (int i = 0; i < tweens.Length; i++)
        {
            if (tweens[i].enabled)
            {
                return true;
            }
        }
        return false;
    }
}
