/*
 * Side panel for the mission library building. It registers itself with the panel controller and
 * starts fully transparent, and its tap handler creates the mission libraries window through the
 * UI manager and shows it.
 */
using UnityEngine;

public class LSPanelMissionLibrary : LSRightPanelBase
{

    public GameObject openPanelButton;

    #region implemented abstract members of LSRightPanelBase

    public override void Start()
    {
        base.Start();
        type = PanelType.LSPanelMissionLibrary;
        id = LSPanelHelper.GetId(type);
        LSPanelController.Instance.RegisterPanel(id, this);

        uiPanelAlpha = GetComponent<UIPanelAlpha>();
        uiPanelAlpha.alpha = 0;
    }

    #endregion

    private void OpenPanelButtonTap(GameObject go)
    {
        LSMissionLibrariesPanel window = SE9UIManager.CreateWindow<LSMissionLibrariesPanel>(string.Empty, true);
        window.Show(false);
    }

}
