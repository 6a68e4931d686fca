using UnityEngine;
using System.Collections;

/// <summary>
/// 宝くじの番号リストビューです。
/// </summary>
public class LSTakarakujiMyTicketListView : SE9UIListView {

    [SerializeField]
    private SE9UITable uiTable;

    /// <summary>
    /// Items are parented under the table, so the table controls their layout.
    /// </summary>
    protected override void Awake () {
        base.Awake();
        
        itemContainer = uiTable.transform;
    }
    
    // ----------
    // Method
    // ----------
    /// <summary>
    /// リストビューに項目を追加します。
    /// </summary>
    /// <returns>The item.</returns>
    /// <param name="ticket">Ticket.</param>
    /// <param name="doneWinningCheck">If set to <c>true</c> done winning check.</param>
    /// <param name="autoReposition">If set to <c>true</c> auto reposition.</param>
    public SE9UIListViewItem AddItem(PlayerTakarakujiTicket ticket, bool doneWinningCheck, bool autoReposition) {
        // The item reads these values back by the keys "Ticket" and "DoneWinningCheck", so the key
        // strings must match.
        var settings = new Hashtable() {
            {"Ticket", ticket},
            {"DoneWinningCheck", doneWinningCheck}
        };
        
        return AddItem(settings, autoReposition); 
    }
    
    /// <summary>
    /// Reposition this instance.
    /// </summary>
    public override void Reposition () {
        // Only flags the table; the layout is rebuilt on its next update, not right away.
        uiTable.repositionNow = true;    
    }
    
    /// <summary>
    /// Reposition the specified forceSort.
    /// </summary>
    /// <param name="forceSort">If set to <c>true</c> force sort.</param>
    public override void Reposition (bool forceSort) {
        // forceSort is ignored; the table always decides the order.
        Reposition ();
    }
}
