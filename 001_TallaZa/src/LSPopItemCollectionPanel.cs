/*
 * Turns pop item collection mode on and off. It shows a title while the mode is on, raises
 * OnPopItemGetModeSwitched, and turns the mode off again, with scrolling restored, whenever
 * LSGameManager switches scenes.
 */
using System;
using UnityEngine;

public class LSPopItemCollectionPanel : MonoBehaviour
{
    public GameObject popItemModeTitle;
    public bool isPopItemGetMode = false;

    public event Action OnPopItemGetModeSwitched;

    private LSGameManager gameManager;
    static public LSPopItemCollectionPanel Instance { get; private set; }
   
    private void Awake()
    {
        // Holds the most recently awakened panel.
        Instance = this;
    }

    private void Start()
    {
        // Runs once at start and again on every scene switch, and is unsubscribed in OnDestroy.
        SetContentsActivation();

        gameManager = LSGameManager.Instance;
        gameManager.OnSceneSwitched += SetContentsActivation;
    }

    public bool IsPopItemGetMode
    {
        get { return isPopItemGetMode; }
        set { isPopItemGetMode = value; }
    }

    private void OnDestroy()
    {
        if ( gameManager != null )
        {
            gameManager.OnSceneSwitched -= SetContentsActivation;
        }
    }

    public void SetContentsActivation()
    {
        IsPopItemGetMode = false;

        // スクロール可能に
        FingerGesturesActivator.Instance.ActivateScrollManager();
        popItemModeTitle.SetActive(false);
    }

    public void ModeChanged()
    {
        IsPopItemGetMode = !IsPopItemGetMode;

        // メニューが開いていたら閉じる
        if ( MainMenuController.Instance.IsMenuOpen() )
        {
            MainMenuController.Instance.FadeOutMenu();
        }

        // 操作モード時、他パネルが開いている場合はポップアイテムモードタイトルを表示を行わない
        if (LSPanelController.Instance.CurrentInUse != null)
        {
            if ( OnPopItemGetModeSwitched != null ) { OnPopItemGetModeSwitched(); }
            return;
        }

        // モードの切り替わりを検知して、タイトルの表示中を切り替え
        if ( IsPopItemGetMode )
        {
            popItemModeTitle.SetActive( true );
        }
        else
        {
            popItemModeTitle.SetActive( false );
        }

        if ( OnPopItemGetModeSwitched != null ) { OnPopItemGetModeSwitched(); }
    }

    public int waitNum;
    public void AddWaitNum(int num){
        // Adds to a running total; nothing here resets it.
        waitNum += num;
    }

    void Close(){
        // Closing only flips the mode, so it turns the mode off only if it is currently on.
        ModeChanged();
    }
}
