/*
 * Extends the UI root with a scaling mode that keeps the virtual width at manualWidth on screens
 * narrower than the manualWidth to manualHeight ratio. In that mode it changes both the reported
 * height and the pixel size, and every other mode defers to the base class.
 */
using UnityEngine;

public class SE9UIRoot : UIRoot
{
    public int manualWidth = 960;
    public bool Scaled { get; private set; }

    public override int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.FixedWidthIfTooShortRatio)
            {
                float aspectRatio = (float)this.manualWidth / (float)this.manualHeight;
                float currentAspectRatio = ((float)Screen.width / (float)Screen.height);
                // Example: 960 by 640 gives a ratio of 1.5, and a 1024x768 screen (1.33) is
                // narrower, so this returns 768 * 960/1024 = 720.
                if (currentAspectRatio < aspectRatio)
                {
                    float widthRatio = (float)this.manualWidth / UnityEngine.Screen.width;
                    return (int)(Screen.height * widthRatio);
                }
                else
                {
                    return this.manualHeight;
                }
            }
            else
            {
                return base.activeHeight;
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        // Turns true after the first base Update and stays true, so it reads false only before
        // then.
        this.Scaled = true;
    }

    public override float GetPixelSizeAdjustment(int height)
    {
        if (scalingStyle == Scaling.FixedWidthIfTooShortRatio)
        {
            // Clamping to 2 keeps the division away from zero for zero or negative heights.
            height = Mathf.Max(2, height);
            return this.manualHeight / (float)height;
        }
        else
        {
            return base.GetPixelSizeAdjustment(height);
        }
    }
}
