/*
 * Browses mission libraries in two levels within one panel. OnShow builds the group list for the
 * player's language, ShowMissionLibraries replaces it with one group's libraries, and the back
 * button returns by running OnShow again. Both lists are filled by coroutines that add a batch of
 * items per frame behind a loading indicator. The Opened and Closed events toggle the back button
 * and group title, and Close stops both coroutines and dismisses whichever lists exist.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class LSMissionLibrariesPanel : LSBasePanel
{
    public const string SETTINGS_KEY_MISSION_LIBRARY_GROUP_DATA = "MISSION_LIBRARY_GROUP_DATA";
    public const string SETTINGS_KEY_MISSION_LIBRARIEY_DATA = "MISSION_LIBRARIEY_DATA";

    private const string GROUPS_LIST_VIEW_ITEM_NAME = "LSMissionLibraryGroupsListViewItem";
    private const string LIBRARIES_LIST_VIEW_ITEM_NAME = "LSMissionLibrariesListViewItem";

    public Transform topLeft;
    public Transform bottomRight;
    public GameObject listBackButton;

    public LSUILabel groupNameTitleLabel;

    public GameObject loadingObject;

    LSMissionLibrariesListView librariesListView;
    LSMissionLibraryGroupsListView libraryGroupsListView;

    public event System.Action OnLibrariesListOpened;

    public event System.Action OnLibrariesListClosed;

    /// <summary>
    /// Batch size for filling the lists: with a value of 10 and 25 entries, items are added as 10,
    /// 10 and 5 across three frames. A value of zero or less makes the loop yield after every item.
    /// </summary>
    public int numListItemInstantiationPerFrame = 10;

    protected override void Awake()
    {
        base.Awake();

        // The panel subscribes its own UI toggles here, so raising either event also updates the
        // back button and title; OnDestroy removes these handlers again.
        OnLibrariesListOpened += ShowLibrariesList;
        OnLibrariesListClosed += CloseLibrariesList;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (OnLibrariesListOpened != null)
        {
            OnLibrariesListOpened -= ShowLibrariesList;
        }

        if (OnLibrariesListClosed != null)
        {
            OnLibrariesListClosed -= CloseLibrariesList;
        }
    }

    /**
     * 図鑑リスト用のUIを表示する
     */
    void ShowLibrariesList()
    {
        listBackButton.SetActive(true);
        groupNameTitleLabel.gameObject.SetActive(true);
    }

    /**
     * 図鑑リスト用のUIを非表示にする
     */
    void CloseLibrariesList()
    {
        listBackButton.SetActive(false);
        groupNameTitleLabel.gameObject.SetActive(false);
    }

    /**
     * 図鑑リスト画面上部の戻るボタンタップ時の処理
     */
    void ListBackButtonTap()
    {
        // Stopping by name works because _ShowMissionLibraries is started with the string overload
        // of StartCoroutine, so a half-filled libraries list stops growing before it is dismissed.
        StopCoroutine("_ShowMissionLibraries");

        if (librariesListView != null)
        {
            SE9UIManager.DismissListview(librariesListView);
            librariesListView = null;
        }

        // Running OnShow again hides the library UI, restarts the group list, and plays the base
        // show again.
        StartCoroutine(OnShow());
        if (OnLibrariesListClosed != null)
        {
            OnLibrariesListClosed();
        }
    }

    /**
     * 図鑑グループリストを表示する
     */
    protected override IEnumerator OnShow()
    {
        // 図鑑リストのUIをすべて非表示にする
        CloseLibrariesList();

        // 全図鑑のグループリストを表示
        StartCoroutine("ShowMissionGroups");

        // Show Animation
        yield return StartCoroutine(base.OnShow());
    }

    /**
     * 図鑑一覧を表示する
     */
    public void ShowMissionLibraries(int groupId, string groupName)
    {
        // 図鑑グループリスト取得を停止
        StopCoroutine("ShowMissionGroups");
        // The group list is dismissed and nulled, so going back makes ShowMissionGroups build a
        // fresh one.
        if (libraryGroupsListView != null)
        {
            SE9UIManager.DismissListview(libraryGroupsListView);
            libraryGroupsListView = null;
        }

        // グループ名を表示
        groupNameTitleLabel.text = groupName;

        // 図鑑一覧取得
        StartCoroutine("_ShowMissionLibraries", groupId);
    }

    /**
     * 図鑑一覧の表示コルーチン
     */
    IEnumerator _ShowMissionLibraries(int groupId)
    {
        // リストの作成
        if (librariesListView == null)
        {
            // Reused if it still exists; the back button and Close set this field to null after
            // dismissing the list.
            librariesListView = SE9UIManager.CreateListView<LSMissionLibrariesListView>();
        }
        SetListView(librariesListView, LIBRARIES_LIST_VIEW_ITEM_NAME);

        // LoadingのUIを表示
        loadingObject.SetActive(true);

        // 図鑑リストは、多少時間がかかるためyieldを入れてリストのインスタンス生成を分割して行う。
        int createdCount = 0;
        // The group's libraries are listed in SortNo order.
        var missionLibraries = LSGameManager.GameContext.MissionLibraries
            .FindAllByMissionLibraryGroupId(groupId)
            .OrderBy(m => m.SortNo);
        foreach (var mission in missionLibraries)
        {
            librariesListView.AddItem(mission);

            // 指定回数インスタンス化したら、1フレーム停止
            if (++createdCount >= numListItemInstantiationPerFrame)
            {
                // Pauses for one frame each time the batch count is reached, then starts counting
                // again.
                yield return null;
                createdCount = 0;
            }
        }

        // The loading indicator is hidden and the list shown only after every item has been added;
        // the Opened event then shows the back button and title.
        loadingObject.SetActive(false);

        librariesListView.CheckCanDrag();
        SE9UIManager.ShowListView(librariesListView, false);

        if (OnLibrariesListOpened != null)
        {
            OnLibrariesListOpened();
        }

        yield return null;
    }

    IEnumerator ShowMissionGroups()
    {
        if (libraryGroupsListView == null)
        {
            libraryGroupsListView = SE9UIManager.CreateListView<LSMissionLibraryGroupsListView>();
        }

        SetListView(libraryGroupsListView, GROUPS_LIST_VIEW_ITEM_NAME);

        loadingObject.SetActive(true);

        Player player = LSGameManager.GameContext.Player;
        var lang = player.Language;

        // Only groups in the player's language are listed, sorted by SortNo.
        var missionGroups = LSGameManager.GameContext.MissionLibraryGroups.OfLanguage(lang).OrderBy(m => m.SortNo);

        // リストの作成。多少時間がかかるためyieldを入れてリストのインスタンス生成を分割して行う。
        int createdCount = 0;
        foreach (var mission in missionGroups)
        {
            libraryGroupsListView.AddItem(mission);

            // 指定回数インスタンス化したら、1フレーム停止
            if (++createdCount >= numListItemInstantiationPerFrame)
            {
                yield return null;
                createdCount = 0;
            }
        }

        loadingObject.SetActive(false);
        libraryGroupsListView.CheckCanDrag();
        SE9UIManager.ShowListView(libraryGroupsListView, false);

        yield return null;
    }

    /// <summary>
    /// Shared setup for both lists: each uses the same topLeft and bottomRight frame, loads its own
    /// item prefab by name, and takes this panel as its parent window.
    /// </summary>
    void SetListView(SE9UIListView listView, string listViewItemName)
    {
        // リストの配置枠を設定
        listView.TopLeft = topLeft;
        listView.BottomRight = bottomRight;

        // リスト生成時に使われる要素のオブジェクトを設定
        listView.LoadListViewItem(listViewItemName);

        listView.ParentWindow = this;
    }

    /**
     * 戻るボタンのタップ処理
     */
    void CloseButton_Tap()
    {
        Close();
    }

    public override void Close()
    {
        // Both coroutines are stopped first so that neither adds items to a list while it is being
        // dismissed.
        StopCoroutine("ShowMissionGroups");
        StopCoroutine("_ShowMissionLibraries");

        if (librariesListView != null)
        {
            SE9UIManager.DismissListview(librariesListView);
            librariesListView = null;
        }

        if (libraryGroupsListView != null)
        {
            SE9UIManager.DismissListview(libraryGroupsListView);
            libraryGroupsListView = null;
        }

        base.Close();
    }
}
