/*
 * Lists the buildings of one gacha series in a list view and starts a draw paid with marbles or
 * with a ticket. Series must be set before the dialog is shown, because OnShow iterates its
 * buildings, and it is read again when a button is clicked.
 */
using System.Collections;

public class LSPremiumGachaItemListDialog : SE9UIDialog {

  public SE9UIGrid uiButtonsGrid;
  public UnityEngine.GameObject uiGachaByMarbleButton;
  public UILabel uiRequiredGachaMarbles;
  public UnityEngine.GameObject uiGachaByTicketButton;
  public UISprite uiGachaTicketSprite;
  public UILabel uiRequiredGachaTickets;

  public UnityEngine.Transform topLeft;
  public UnityEngine.Transform bottmRight;

  private LSCloseOverlap closeButton;

  private GachaSeries mGachaSeries;
  public GachaSeries Series { get { return mGachaSeries; } set { mGachaSeries = value; } }

  public override bool AllowsDuplicates { get { return false; } }

  protected override void Awake() {
    base.Awake();

    // The handlers read Series when clicked, not when they are wired, so a later change to Series
    // is picked up.
    UIEventListener.Get(uiGachaByMarbleButton).onClick += _ => {
      SE9Singleton<LSPremiumGachaController>.Instance.StartGachaSequence(Series, LSPremiumGachaController.CostType.Marble);
    };

    UIEventListener.Get(uiGachaByTicketButton).onClick += _ => {
      SE9Singleton<LSPremiumGachaController>.Instance.StartGachaSequence(Series, LSPremiumGachaController.CostType.GachaTicket);
    };
  }

  protected override void Update() {
    base.Update();
  }

  protected override IEnumerator OnShow() {

  	// The list view is built on every show, and its item order follows Series.GachaSeriesBuildings.
  	LSPremiumGachaListView listView = SE9UIManager.CreateListView<LSPremiumGachaListView>();
    // The list view is bounded by the two anchor transforms and is registered as this dialog's
    // relational list view before ShowRelational runs.
    listView.TopLeft = topLeft;
    listView.BottomRight = bottmRight;
    listView.ParentWindow = this;
    listView.ParentDialog = this;
    this.relationalListView = listView;

    foreach (var building in Series.GachaSeriesBuildings) {
      listView.AddItem(building, true);
    }

    listView.CheckCanDrag();

    ShowRelational();

    yield return StartCoroutine(base.OnShow());
  }

  public override void Close() {
    base.Close();
  }
}
