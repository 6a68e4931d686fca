/*
 * Announces an arriving character. On each show it fills the sprite animation and localized texts
 * from MasterHarapeko, and it arranges for the panel to close when the scene switches.
 */
using System.Collections;
using UnityEngine;

public class LSPanelAppearHarapeko : LSBasePanel
{
    public SsSprite pekota;

    public HarapekoData MasterHarapeko { get; set; }

    public UILabel uiTitle;

    public UILabel uiSubTitle;

    public UILabel uiMessage;

    protected override IEnumerator OnShow()
    {
        // When MasterHarapeko is null, the sprite and labels keep whatever values they held
        // before.
        if (MasterHarapeko != null)
        {
            var desc = MasterHarapeko.AssetDescription;
            // Scales uniformly. For example, a scaleOnUI of 0.5 gives a local scale of (0.5, 0.5,
            // 0.5).
            this.pekota.transform.localScale = desc.scaleOnUI * Vector3.one;
            this.pekota.Animation = MasterHarapeko.LoadAnimation(HarapekoData.AnimationType.Walk);
            var loc = Localization.instance;
            var harapekoName = MasterHarapeko.Name;
            this.uiTitle.text = MasterHarapeko.AppearanceMessage;
            this.uiSubTitle.text = string.Format(loc.Get("PekotaAppear_Yattekita"), harapekoName);
            this.uiMessage.text = string.Format(loc.Get("PekotaAppear_Yobitomeyou"), harapekoName);
        }

        // A new handler is added to OnSceneSwitched on every show, before the base show coroutine
        // runs.
        LSGameManager.Instance.OnSceneSwitched += () =>
        {
            // Close because the scene is switched.
            Close();
        };
        yield return StartCoroutine(base.OnShow());
    }
}
