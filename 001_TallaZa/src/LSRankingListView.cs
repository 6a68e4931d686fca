/*
 * When the last row, an LSRankingListViewItem_Last, is selected, calls the invite button handler
 * of the LSStartingPanel parent window; other rows are ignored.
 */
using UnityEngine;
using System.Collections;

public class LSRankingListView : SE9UIListView {
    protected override void Awake() {
        base.Awake();
        onSelect += OnSelect;
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        onSelect -= OnSelect;
    }

    private void OnSelect(SE9UIListViewItem item, Hashtable settings) {
        if (item is LSRankingListViewItem_Last) {
            var p = ParentWindow as LSStartingPanel;
            if (p != null) {
                p.ButtonInvite_Tap(null);
            } else {
                SE9Logger.LogWarning("This ListView is not set a parentwindow.");
            }
        }
    }
}
