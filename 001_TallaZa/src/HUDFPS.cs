/*
 * Shows the average frame rate, refreshed every updateInterval seconds, on the GUIText component
 * or, when useNGLSUILabel is set, on a LSUILabel on the same object, and colors the text by speed.
 */
using System;
using UnityEngine;

/// <summary>
/// 画面のFPSを表示するスクリプト
/// </summary>
public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private float accum;
    private int frames;
    private float timeleft;
    private LSUILabel label;

    public bool useNGLSUILabel = false;

    public void Start()
    {
        // With neither a GUIText nor the label option there is nowhere to draw, so the component
        // turns itself off.
        if (!this.guiText && !this.useNGLSUILabel)
        {
            SE9Logger.LogDebug("UtilityFramesPerSecond needs a GUIText component!");
            this.enabled = false;
            return;
        }
        if (this.useNGLSUILabel)
        {
            this.label = this.GetComponent<LSUILabel>();
        }
        this.timeleft = this.updateInterval;
    }

    public void Update()
    {
        this.timeleft -= Time.deltaTime;
        // Each frame adds its instantaneous rate scaled by timeScale; 30 frames of 1/60 s at
        // timeScale 1 give accum 1800, averaging 60 when the interval ends.
        this.accum += Time.timeScale / Time.deltaTime;
        ++this.frames;
        if (timeleft <= 0.0)
        {
            var fps = this.accum / this.frames;
            var format = System.String.Format("{0:F2} FPS", (int)fps);
            if (!this.useNGLSUILabel)
            {
                this.guiText.text = format;

                // Below 10 is red, below 30 yellow, otherwise green; the label path uses red,
                // orange and white for the same ranges.
                if (fps < 10)
                    this.guiText.material.color = Color.red;
                else
                    if (fps < 30)
                        this.guiText.material.color = Color.yellow;
                    else
                        this.guiText.material.color = Color.green;
            }
            else
            {
                if (this.label != null)
                {
                    this.label.text = format;
                    if (fps < 10)
                    {
                        this.label.color = Color.red;
                    }
                    else if (fps < 30)
                    {
                        this.label.color = new Color(1, 0.5f, 0);
                    }
                    else
                    {
                        this.label.color = Color.white;
                    }
                }
            }
            // Resetting all three counters starts a fresh averaging window.
            this.timeleft = this.updateInterval;
            this.accum = 0.0f;
            this.frames = 0;
        }
    }

}
