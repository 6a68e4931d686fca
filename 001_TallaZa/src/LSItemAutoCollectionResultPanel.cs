/*
 * Shows what an item auto-collector has gathered and lets the player take it. Create makes the
 * panel and stores the PlayerItemAutoCollection. OnShow builds a list of the collected items, or a
 * no-items message, and either button receives the items, logs the receipt against the collector's
 * building, and closes. Reset drops the collection, so Create must be used again before the next
 * show.
 */
using TallaZa.Data;
using System.Collections;
using UnityEngine;

public class LSItemAutoCollectionResultPanel : LSBasePanel
{
    const string LOCALIZATION_KEY_RECEIVE_COLLECTED_ITEMS_TITLE = "ItemAutoCollector_ReceiveCollectedItems_Title";
    const string LOCALIZATION_KEY_RECEIVE_COLLECTED_ITEMS_MESSAGE = "ItemAutoCollector_ReceiveCollectedItems_Message";

    PlayerItemAutoCollection collection;

    public GameObject uiReceiveButton;
    public GameObject uiOKButton;

    public Transform listViewTopLeft;
    public Transform listViewBottomRight;

    public UILabel uiMessage_NoItems;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(uiReceiveButton).onClick += UIReceiveButton_OnClick;
        UIEventListener.Get(uiOKButton).onClick += UIOKButton_OnClick;
    }

    public static LSItemAutoCollectionResultPanel Create(PlayerItemAutoCollection collection)
    {
        LSItemAutoCollectionResultPanel panel = SE9UIManager.CreateWindow<LSItemAutoCollectionResultPanel>();
        // The collection must be set before showing, because OnShow and both button handlers
        // dereference it.
        panel.collection = collection;
        return panel;
    }

    /// <summary>
    /// This is not an iterator: the list building below runs as soon as OnShow is called, and the
    /// base show enumerator is then returned for the caller to run.
    /// </summary>
    protected override IEnumerator OnShow()
    {

        var items = collection.GetResults();
        if (items.Count > 0)
        {
            var listView = SE9UIManager.CreateListView<LSItemAutoCollectionResultListView>();
            {
                listView.TopLeft = listViewTopLeft;
                listView.BottomRight = listViewBottomRight;
            }

            foreach (var i in items)
            {
                // Each result pair becomes one row, with its key and value passed as they are.
                listView.AddItem(i.Key, i.Value, true);
            }

            relationalListView = listView;

            // With items, only the Receive button shows; with none, only OK and the message show.
            // Both routes still call ReceiveCollectedItems.
            uiReceiveButton.SetActive(true);
            uiMessage_NoItems.enabled = false;
            uiOKButton.SetActive(false);
        }
        else
        {
            uiMessage_NoItems.enabled = true;
            uiOKButton.SetActive(true);
            uiReceiveButton.SetActive(false);
        }

        return base.OnShow();
    }

    public override void Reset()
    {
        collection = null;
        base.Reset();
    }

    void UIReceiveButton_OnClick(GameObject sender)
    {
        collection.ReceiveCollectedItems();
        APISingletonModel<LogActionAPI>.Instance.LogItemAutoCollectionReceived(collection.PlayerItemAutoCollectorBuilding.Building);

        // Only the Receive path adds this simple confirm dialog, with a localized title and
        // message, before closing.
        var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
        var locale = Localization.instance;
        dialog.SetTitle(locale.Get(LOCALIZATION_KEY_RECEIVE_COLLECTED_ITEMS_TITLE));
        dialog.SetMessage(locale.Get(LOCALIZATION_KEY_RECEIVE_COLLECTED_ITEMS_MESSAGE));
        dialog.SetDialogType(ConfirmDialogType.Simple);
        dialog.Show();

        Close();
    }

    void UIOKButton_OnClick(GameObject sender)
    {
        collection.ReceiveCollectedItems();
        APISingletonModel<LogActionAPI>.Instance.LogItemAutoCollectionReceived(collection.PlayerItemAutoCollectorBuilding.Building);

        Close();
    }
}
