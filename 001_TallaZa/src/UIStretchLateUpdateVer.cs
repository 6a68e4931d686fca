using UnityEngine;

/// <summary>
/// Very simple script used for resizing backgrounds to fit the camera's view.
/// Works with both sprites and textures.
/// UIStetchのスプラッシュ画面（16:9にも対応しない場合がある）対応向けに
/// スクリプトを改造（レイアウトの表示順を考慮し、LateUpdate()で更新）
/// </summary>
public class UIStretchLateUpdateVer : UIStretch
{
    //**************************************************************************
    //
    // Method for UIStretch
    //
    //**************************************************************************    

    void Update()
    {
    }

    /// <summary>
    /// Stretches in LateUpdate so that sizes reflect layout changes made during Update in the same
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        ReStretch();
    }
}
