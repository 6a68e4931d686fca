/*
 * Colors four numbered pairs of side bars on or off from the current level's bonus area width,
 * stretches an arrow across the highest lit pair, and writes the bonus percent into two labels.
 * Start registers the panel and caches its child widgets, which PanelSettings reads each time the
 * panel is moved to the side.
 */
using System.Collections.Generic;
using UnityEngine;

public class LSBonusPanel : LSRightPanelBase
{
  private const int SIDE_BAR_COUNT = 4;  //サイドに並んでいるバーの数

  private LSUILabel explanationLabel;  //ラベル
  private LSUILabel bonusValueLabel;  //ボーナス値
  private UISprite arrowSprite;  //矢印オブジェクト

  //日本語[ボーナスバーの色（有効）]、英語[Bonus Bar Color(Valid)]
  public Color barOnColor = new Color(247.0f / 255.0f, 173.0f / 255.0f, 171.0f / 255.0f, 1.0f);
  //日本語[ボーナスバーの色（無効）]、英語[Bonus Bar Color(Invalid)]
  public Color barOffColor = new Color(186.0f / 255.0f, 186.0f / 255.0f, 186.0f / 255.0f, 1.0f);

  /// <summary>
  /// Keyed 1 to SIDE_BAR_COUNT; each array holds the left bar at index 0 and the right bar at index
  /// 1.
  /// </summary>
  private Dictionary<int, UISprite[]> bonusBarTable;  //ボーナスバーのテーブル（左右）

  public override void Start()
  {
    base.Start();

    type = PanelType.LSBonusPanel;
    id = LSPanelHelper.GetId(type);
    LSPanelController.Instance.RegisterPanel(id, this);

    CasheComponent();
  }

	private void CasheComponent()
	{
    explanationLabel = this.transform.Find("Label").GetComponent<LSUILabel>();

    //左右のライン毎にボーナスバーをテーブルで管理
    this.bonusBarTable = new Dictionary<int, UISprite[]>();
    for (int i = 0; i < SIDE_BAR_COUNT; ++i)
    {
      // Child names are numbered from 1, so the key is i + 1; a missing child makes Find return
      // null and the GetComponent call on it throw.
      int key = (i + 1);
      UISprite[] array = new UISprite[2]
      {
        this.transform.Find(string.Format("LVBox/Bar_Left_{0}",  key)).GetComponent<UISprite>(),  //日本語[左側のバー]、英語[Left side bar]
        this.transform.Find(string.Format("LVBox/Bar_Right_{0}", key)).GetComponent<UISprite>(),  //日本語[右側のバー]、英語[Right side bar]
      };
      this.bonusBarTable.Add(key, array);
    }

    this.arrowSprite = this.transform.Find("LVBox/Sprite (arrow)").GetComponent<UISprite>();
    this.bonusValueLabel = this.transform.Find("PercentLabel").GetComponent<LSUILabel>();
	}

  public override void Show(GameObject go)
  {
    base.Show(go);
  }

  public override void Hide()
  {
    base.Hide();
  }

  //サイドパネルにウィンドウを移動（有効化）した時のパネル設定
  protected override void PanelSettings()
  {
    base.PanelSettings();

    // With no controller, the bars, arrow and labels keep what they showed last.
    if (this.controller == null) return;

    //横スケールの倍率
    float scale = 0.0f;

    //ボーナス情報の取得
    var levelBuilding = this.controller.PlayerBuildingData.NowLevelData;
    int bonusValue    = levelBuilding.BonusPercent;
    int validSidebar  = levelBuilding.BonusAreaWidth;

    for (int i = 0; i < SIDE_BAR_COUNT; ++i)
    {
      int key = (i + 1);

      //初期設定を無効色に
      Color color = barOffColor;
      UISprite[] bars = bonusBarTable[key];  //ボーナスバー配列

      //有効のラインは有効色に
      if (key <= validSidebar)
      {
        color = barOnColor;
        Vector3 scalePos = bars[1].transform.localPosition;
        scale = (scalePos.x - bars[0].transform.localPosition.x);
      }

      bars[0].color = color;  //「左」の色を変更
      bars[1].color = color;  //「右」の色を変更
    }

    //矢印を伸ばす
    if (scale != 0) {
      var arrowTransform = this.arrowSprite.transform;
      arrowTransform.localScale = new Vector3(scale, arrowTransform.localScale.y, arrowTransform.localScale.z);
      this.arrowSprite.gameObject.SetActive(true);
    } else {
      this.arrowSprite.gameObject.SetActive(false);
    }

    this.bonusValueLabel.text = "+" + bonusValue + "％";  //日本語[現在のボーナス値]、英語[Current Bonus Value]

    // The format gets the bonus area width as {0} and the percent as {1}.
    this.explanationLabel.text = string.Format(Localization.instance.Get("SidePanel_BonusGaTukuyo"), validSidebar, bonusValue);
  }
}
