/*
 * Slides a target LSImageAutoSlide on click, either to a fixed index or by an offset from its
 * current one.
 */
using UnityEngine;

public class LSImageAutoSlideButton : MonoBehaviour
{
    public LSImageAutoSlide targetSlider;
    public int index;
    public IndexMode indexMode;

    public bool slideOnClick = true;

    private void Slide()
    {
        if ( indexMode == IndexMode.Absolute )
        {
            targetSlider.SlideTo( index );
        }
        else if ( indexMode == IndexMode.Relative )
        {
            // A relative offset of -1 goes back one slide, and SlideTo wraps the result.
            targetSlider.SlideTo( targetSlider.CurrentIndex + index );
        }
    }

    private void OnClick()
    {
        if ( slideOnClick )
        {
            Slide();
        }
    }

    public enum IndexMode
    {
        Relative,
        Absolute,
    }
}
