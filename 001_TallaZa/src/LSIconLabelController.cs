/*
 * Lays out text that mixes labels, inline sprites and an optional custom button over one or more
 * rows, shrinking rows that are too wide and aligning the whole block. SetValue clears the old
 * rows, splits the text into plain segments and tag tokens, and turns each token into a child of
 * the current row: a label, a sprite copy, a new row, the custom button or a change of font mode.
 * Layout is deferred: SetValue only sets a flag, and LateUpdate keeps the widgets transparent
 * until every label has rendered, then runs Reposition and shows them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

/// <summary>
/// アイコン付ラベルコントローラ
/// </summary>
public class LSIconLabelController : MonoBehaviour
{
    /// <summary>
    /// コイン 画像表示用タグ
    /// </summary>
    public const string TAG_SPRITE_COIN = "[COIN]";

    /// <summary>
    /// ビー玉 画像表示用タグ
    /// </summary>
    public const string TAG_SPRITE_MARBLE = "[MARBLE]";

    /// <summary>
    /// アイテム 画像表示用タグ
    /// </summary>
    public const string TAG_SPRITE_ITEM = "[ITEM]";

    /// <summary>
    /// アリス 画像表示用タグ
    /// </summary>
    public const string TAG_SPRITE_ALICE = "[ALICE]";

    /// <summary>
    /// HEART 画像表示用タグ
    /// </summary>
    public const string TAG_SPRITE_HEART = "[HEART]";

    /// <summary>
    /// Text between these two tags is drawn with a system font label instead of a copy of the base
    /// label. The pair can nest, because SetValue keeps a depth counter.
    /// </summary>
    public const string TAG_SYSTEM_FONT_BEGIN = "[SYSFONT-]";
    public const string TAG_SYSTEM_FONT_END = "[-SYSFONT]";

    /// <summary>
    /// テキスト中のこの位置にカスタムボタンを配置する
    /// </summary>
    public const string TAG_CUSTOM_BUTTON = "[CUSTOM_BUTTON]";

    /// <summary>
    /// LS用カスタム改行
    /// </summary>
    public const string TAG_NEW_LINE = "\n";

    /// <summary>
    /// テキストを分割するタグ
    /// </summary>
    private static readonly string[] TAGS = new string[]
    {
        TAG_SPRITE_COIN,
        TAG_SPRITE_MARBLE,
        TAG_SPRITE_ITEM,
        TAG_SPRITE_ALICE,
        TAG_SPRITE_HEART,
        TAG_NEW_LINE,
        TAG_CUSTOM_BUTTON,
        TAG_SYSTEM_FONT_BEGIN,
        TAG_SYSTEM_FONT_END
    };

    /// <summary>
    /// コイン スプライト名
    /// </summary>
    private const string COIN_SPRITE_NAME = "coin";

    /// <summary>
    /// ビー玉 スプライト名
    /// </summary>
    private const string MARBLE_SPRITE_NAME = "marble";

    /// <summary>
    /// アリス スプライト名
    /// </summary>
    private const string ALICE_SPRITE_NAME = "icon_alice_mini";

    /// <summary>
    /// HEART スプライト名
    /// </summary>
    private const string HEART_SPRITE_NAME = "heart";

    /// <summary>
    /// 行同士の上下間隔
    /// </summary>
    private const float INTERVAL_BETWEEN_LINES = 10f;

    /// <summary>
    /// 行の元となるGameObject
    /// </summary>
    private GameObject lineBasePrefab;

    /// <summary>
    /// 文字列の元となる部分
    /// </summary>
    private GameObject labelBase;

    /// <summary>
    /// 画像アイコンの元となる部分
    /// </summary>
    private GameObject iconBase;

    /// <summary>
    /// 初期のローカル座標
    /// </summary>
    private Vector3 defaultLocalPosition;

    /// <summary>
    /// テキスト中に配置するカスタムボタン
    /// </summary>
    private GameObject customButton;

    /// <summary>
    /// クリックした場合のアクションを格納する
    /// </summary>
    private System.Action OnClick_Button;

    /// <summary>
    /// 行を格納するリスト
    /// </summary>
    private List<GameObject> lines = new List<GameObject>();

    /// <summary>
    /// 現在編集している行
    /// </summary>
    private GameObject NowEditingLine
    {
        // Rows are only ever appended, so the current row is always the last one. The first access
        // after clearing creates a row, which is how text without any newline still gets one row.
        get
        {
            // 1行もない場合は、新しいGameObject作成して、それを編集対象にする
            if ( lines.Count == 0 )
            {
                AddNewLine();
            }

            return lines[ lines.Count - 1 ];
        }
    }

    /// <summary>
    /// 元となるAtlas
    /// </summary>
    public UIAtlas defaultAtlas;

    /// <summary>
    /// 中央揃えか or 左右か
    /// </summary>
    [FormerlySerializedAs( "align" )]
    public Pivot textAlign = Pivot.Center;

    /// <summary>
    /// 全体の配置を決めるもの。 どこを基準点にして横に伸ばしていくか決める。
    /// </summary>
    public Pivot pivot = Pivot.Center;

    /// <summary>
    /// 左右の基準位置
    /// </summary>
    public enum Pivot
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// ラベルの最大値
    /// </summary>
    [FormerlySerializedAs( "mMaxWidth" )]
    public float widthLimit = 550.0f;

    /// <summary>
    /// 一番最初に呼ばれるAwake
    /// </summary>
    private void Awake()
    {
        // These three children are templates: each is hidden here and later copied with
        // Instantiate, so Awake throws a null reference if one is missing.
        const string TEXT_LABEL_BASE_NAME = "Text_Base";
        labelBase = transform.Find( TEXT_LABEL_BASE_NAME ).gameObject;
        labelBase.SetActive( false );

        const string BASE_LINE_PREF_NAME = "Line_Base";
        lineBasePrefab = transform.Find( BASE_LINE_PREF_NAME ).gameObject;
        lineBasePrefab.SetActive( false );

        const string ICON_BASE_NAME = "Icon_Base";
        iconBase = transform.Find( ICON_BASE_NAME ).gameObject;
        iconBase.SetActive( false );

        // Captured once so that Reposition centres the block vertically from the same origin on
        // every layout.
        defaultLocalPosition = transform.localPosition;

        // Replaces any atlas set in the inspector with the icon template's atlas. Sprites
        // requested with a null atlas use this one.
        defaultAtlas = iconBase.GetComponent<UISprite>().atlas;
    }

    private void LateUpdate()
    {
        // Layout needs measured label sizes, so it waits until every label has rendered. Until
        // then all widgets are kept at alpha 0, and the flag is cleared only once layout has run.
        if ( changed )
        {
            if ( IsRendered() )
            {
                changed = false;

                Reposition();

                // Repositionを呼び終わってから、見えるようにする。
                SetVisibility( true );
            }
            else
            {
                // Renderが完了していない場合は見せない。
                SetVisibility( false );
            }
        }
    }

    // ====================================================================================
    // public methods
    // ====================================================================================

    /// <summary>
    /// 中身をセットする
    /// </summary>
    /// <param name="pText">ラベルまたは画像名</param>
    public void SetValue( string pText )
    {
        // (UIAtlas)nullなので第2引数でキャストしている。
        SetValue( pText, (UIAtlas)null, null );
    }

    /// <summary>
    /// 中身をセットする(UIAtlasを変更できるオーバーロード)
    /// </summary>
    /// <param name="pText">ラベルまたは画像名</param>
    public void SetValue( string pText, UIAtlas pUiAtlas, string pSpriteName )
    {
        // Null is treated as empty text, which creates no rows, so the next layout puts the
        // control back at its original position.
        pText = pText ?? string.Empty;

        // ラベルや画材が配置された行であるオブジェクトを破棄する
        for ( int i = lines.Count - 1; 0 <= i; --i )
        {
            // Destroy only takes effect at the end of the frame. Each old row is therefore
            // deactivated and detached now, so it no longer counts as a child when new rows are
            // named by childCount, and SetVisibility's GetComponentsInChildren no longer finds it.
            var line = lines[i];
            lines.Remove( line );
            line.SetActive( false );
            line.transform.parent = null;
            Destroy( line );
        }

        // 初期化する
        int spriteIndex = 0;

        // The text is split by each tag in turn, so afterwards the list holds plain segments and
        // tag tokens in their original order. For example "Get 5[COIN]\nnow" becomes "Get 5",
        // "[COIN]", "\n", "now", which gives a label and a coin sprite on the first row and a
        // label on the second.
        var lineList = new List<string>();
        lineList.Add( pText );
        foreach ( var tag in TAGS )
        {
            lineList = GetSplitText( lineList, tag );
        }

        // Depth of open system-font sections. An end tag with no matching begin is ignored rather
        // than going below zero, and any depth above zero makes plain segments use the system
        // font.
        var showSysFont = 0;
        for ( int i = 0; i < lineList.Count; ++i )
        {
            var line = lineList[i];
            switch ( line )
            {
                case TAG_SPRITE_COIN:
                    SetValueOfSprite( COIN_SPRITE_NAME, ref spriteIndex );
                    break;
                case TAG_SPRITE_MARBLE:
                    SetValueOfSprite( MARBLE_SPRITE_NAME, ref spriteIndex );
                    break;
                case TAG_SPRITE_ITEM:
                    // The item sprite uses the atlas and sprite name the caller passed. With the
                    // one-argument overload both are null, so the default atlas is used with a
                    // null sprite name.
                    SetValueOfSprite( pUiAtlas, pSpriteName, ref spriteIndex );
                    break;
                case TAG_SPRITE_ALICE:
                    SetValueOfSprite( ALICE_SPRITE_NAME, ref spriteIndex );
                    break;
                case TAG_SPRITE_HEART:
                    SetValueOfSprite( HEART_SPRITE_NAME, ref spriteIndex );
                    break;
                case TAG_NEW_LINE:
                    AddNewLine();
                    break;
                case TAG_CUSTOM_BUTTON:
                    SetCustomButton();
                    break;
                case TAG_SYSTEM_FONT_BEGIN:
                    showSysFont++;
                    break;
                case TAG_SYSTEM_FONT_END:
                    if ( showSysFont > 0 )
                    {
                        showSysFont--;
                    }
                    break;
                default:
                    SetValueOfLabel( line, showSysFont > 0 );
                    break;
            }
        }

        // No layout happens here; LateUpdate repositions once the new labels have rendered.
        MarkAsChanged();
    }

    private bool changed = false;

    private void MarkAsChanged()
    {
        changed = true;
    }

    /// <summary>
    /// 複数アクションでのボタンの取り扱い
    /// </summary>
    /// <param name="customButton">押すボタンのオブジェクト名</param>
    /// <param name="onClick_button">クリックイベント</param>
    public void InitializeCustomButton( GameObject customButton, System.Action onClick_button )
    {
        // Must be called before SetValue when the text contains the custom button tag, because
        // SetCustomButton reads this field.
        this.customButton = customButton;

        var customButtonMessage = this.customButton.AddComponent<UIButtonMessage>();
        customButtonMessage.target = this.gameObject;
        // The button message calls its target by method name, so OnClickCustomButton must keep
        // exactly this name.
        customButtonMessage.functionName = "OnClickCustomButton";

        this.OnClick_Button = onClick_button;
    }

    private void OnClickCustomButton()
    {
        if ( this.OnClick_Button != null )
        {
            this.OnClick_Button();
        }
        // The action is cleared after it runs, so each InitializeCustomButton call leads to at
        // most one callback.
        this.OnClick_Button = null;
    }

    // ====================================================================================
    // private methods
    // ====================================================================================

    /// <summary>
    /// 文字列をタグで分割し、タグ自身も要素として含めたリストを返す
    /// </summary>
    /// <param name="pSplitList">分解する文字列リスト</param>
    /// <param name="pSplitString">分解する文字列</param>
    private List<string> GetSplitText( List<string> pSplitList, string pSplitString )
    {
        // Each piece is split by the tag, the tag is put back between the parts, and empty parts
        // are dropped. Tags next to each other are kept: "a[COIN][COIN]b" splits into "a", "", "b"
        // and becomes "a", "[COIN]", "[COIN]", "b". None of the tags contains another, so tokens
        // from earlier passes go through unchanged.
        var newSplitList = new List<string>();

        for ( int i = 0; i < pSplitList.Count; ++i )
        {
            // 文字列を分解し、配列に入れる
            string[] split = new string[] {pSplitString};
            string[] divsplit = pSplitList[i].Split( split, System.StringSplitOptions.None );
            for ( int j = 0; j < divsplit.Length; ++j )
            {
                if ( 0 < j )
                {
                    newSplitList.Add( pSplitString );
                }

                var line = divsplit[j];
                if ( !string.IsNullOrEmpty( line ) )
                {
                    newSplitList.Add( line );
                }
            }
        }

        return newSplitList;
    }

    /// <summary>
    /// オーバーロードってやつ
    /// 受けわたしの引数が少ないだけ
    /// 詳しくは、SetValueOfSpriteで
    /// </summary>
    /// <param name="pSpriteName"></param>
    /// <param name="pSpriteIndex"></param>
    private void SetValueOfSprite( string pSpriteName, ref int pSpriteIndex )
    {
        SetValueOfSprite( null, pSpriteName, ref pSpriteIndex );
    }

    /// <summary>
    /// UILabelに画像をつける部分
    /// 画像ごとにアトラスが設定できる。アトラスがnullの場合はデフォルトのアトラスを使う
    /// </summary>
    /// <param name="pUiAtlas"></param>
    /// <param name="pSpriteName"></param>
    /// <param name="pSpriteIndex"></param>
    private void SetValueOfSprite( UIAtlas pUiAtlas, string pSpriteName, ref int pSpriteIndex )
    {
        // A null atlas falls back to the atlas taken from the icon template in Awake.
        pUiAtlas = pUiAtlas ?? this.defaultAtlas;

        // SpriteBaseをコピー
        GameObject obj = Instantiate( iconBase ) as GameObject;

        // 編集中の行を親にする
        obj.transform.parent = NowEditingLine.transform;

        // 行の中で何番目の子かわかるように数字を入れる
        obj.name = NowEditingLine.transform.childCount.ToString();

        // ベースと同じ位置にセット
        obj.transform.localPosition = iconBase.transform.localPosition;

        // 画像ベースにスプライト設定
        UISprite sprite = obj.GetComponent<UISprite>();
        sprite.atlas = pUiAtlas;
        sprite.spriteName = pSpriteName;

        // 大きさをiconBaseにあわせる
        SE9UnityTools.AdjustSpriteSize( sprite, iconBase.transform.localScale );

        // ベースをActive
        obj.SetActive( true );
    }

    private void SetValueOfLabel( string pText, bool useSysFont )
    {
        // In this UI a label's size comes from its scale: a copied label gets a local scale equal
        // to the base font size. For this reason GetTotalWidth multiplies a label's relative width
        // by its X scale.
        int fontSize = GetBaseFontSize();

        // Prefabを展開
        GameObject obj;
        if ( useSysFont )
        {
            obj = new GameObject( "System Font Label" );
        }
        else
        {
            obj = Instantiate( labelBase ) as GameObject;
        }

        // Takes the layer of this control's parent, so the control must sit under a parent object.
        obj.layer = this.transform.parent.gameObject.layer;

        // Labelを表示させるエリアに親指定
        obj.transform.parent = NowEditingLine.transform;

        // 何子目に当たるか表す
        obj.name = NowEditingLine.transform.childCount.ToString();

        // localScaleとlocalPostionは別にセットする
        obj.transform.localPosition = labelBase.transform.localPosition;

        if ( useSysFont )
        {
            // A system font label is built from scratch and only borrows the base label's color
            // and font size.
            var useSysFontLabe = obj.AddComponent<UISysFontLabel>();
            var origLabel = labelBase.GetComponent<UILabel>();
            useSysFontLabe.FontSize = fontSize;
            useSysFontLabe.color = origLabel.color;
            useSysFontLabe.Text = pText;
        }
        else
        {
            // ベースになる部分を取得
            UILabel label = obj.GetComponent<UILabel>();

            // 使いまわせるから便利
            obj.transform.localScale = new Vector3( fontSize, fontSize, 1.0f );

            // とりあえず横に置くスタイル
            label.lineWidth = 0;

            // 表示する文をセットだけ
            label.text = pText;
        }

        obj.SetActive( true );
    }

    private int GetBaseFontSize()
    {
        UILabel baseLabel = labelBase.GetComponent<UILabel>();
        // An LSUILabel reads its size from font.fontSize; other labels use font.size.
        return baseLabel is LSUILabel ? ( baseLabel as LSUILabel ).font.fontSize : baseLabel.font.size;
    }

    /// <summary>
    /// ボタンの取り扱い
    /// </summary>
    private void SetCustomButton()
    {
        // Setting the parent keeps the world transform and so changes the local scale. The scale
        // is saved first and restored afterwards, and the position is reset to the row origin.
        Vector3 scale = customButton.transform.localScale;
        customButton.transform.parent = NowEditingLine.transform;
        customButton.layer = this.gameObject.layer;
        // Like labels and sprites, each item is named with the row's child count after it is
        // added, so within a row the names follow the order of insertion.
        customButton.name = NowEditingLine.transform.childCount.ToString();

        // localScaleとlocalPostionは別にセットする
        customButton.transform.localPosition = Vector3.zero;
        customButton.transform.localScale = scale;
    }

    /// <summary>
    /// 再配置
    /// </summary>
    private void Reposition()
    {
        // System font labels are made pixel perfect first, so their pixel width and height are
        // current before the rows are measured.
        foreach ( var node in GetAllNodes() )
        {
            var sysFontLabel = node.GetComponent<UISysFontLabel>();
            if ( sysFontLabel != null )
                sysFontLabel.MakePixelPerfect();
        }

        // 全体の長さを決める
        float totalHeight = 0f;
        float totalWidth = 0f;

        // 行ごとに、幅が最大値を超える場合は縮小して配置する(座標)
        for ( int i = 0; i < lines.Count; ++i )
        {
            if ( i != 0 )
            {
                totalHeight += INTERVAL_BETWEEN_LINES;
            }

            // 行を取得
            var line = lines[i];

            // １行のプレハブを取得
            var uiTable = line.GetComponent<UITable>();

            // 見た目順に画像とかラベルを配置する
            uiTable.sorted = true;

            // A row's height is the largest Y scale among its children, which for a scaled label
            // is its font size.
            var maxScaleY = 0.0f;
            for ( int j = 0; j < uiTable.transform.childCount; ++j )
            {
                var childTransform = uiTable.transform.GetChild( j );
                if ( maxScaleY < childTransform.localScale.y )
                    maxScaleY = childTransform.localScale.y;
            }

            // lineの中の子を全部足した幅を取得する
            var lineWidth = GetTotalWidth( line );

            // 横幅
            if ( lineWidth > widthLimit )
            {
                // A row that is too wide is shrunk evenly to fit. With widthLimit 550 and a row
                // 1100 wide, the scale is 0.5, the row's height is halved and its width counts as
                // 550.
                line.transform.localScale = new Vector3( widthLimit / lineWidth, widthLimit / lineWidth, 1.0f );
                maxScaleY *= widthLimit / lineWidth;
                lineWidth = widthLimit;
            }

            // 最大横幅
            if ( totalWidth < lineWidth )
                totalWidth = lineWidth;

            var positionX = 0.0f;
            // Places the row relative to x 0 according to textAlign: starting there, centred on
            // it, or ending there.
            switch ( textAlign )
            {
                case Pivot.Left:
                    positionX = 0.0f;
                    break;

                case Pivot.Center:
                    positionX = -lineWidth / 2.0f;
                    break;

                case Pivot.Right:
                    positionX = -lineWidth;
                    break;
            }

            // Rows start at y 0 from AddNewLine, so each one is placed at minus the heights of the
            // rows above it plus 10 for each gap. With rows 30 and 20 high, the first sits at 0,
            // the second at -40, and totalHeight ends at 60.
            line.transform.localPosition = new Vector3( positionX,
                line.transform.localPosition.y - totalHeight,
                -1.0f );

            // 見た目順に画像とかラベルを表示する
            uiTable.Reposition();

            totalHeight += maxScaleY;
        }

        // This shift turns the textAlign offsets into placement of the widest row by pivot. With
        // totalWidth 400, Center text and Left pivot add 200, so the widest row runs from 0 to 400
        // and narrower rows are centred inside it. Center pivot adds 0, and Left text with Right
        // pivot subtracts 400.
        var localPositionX = 0.0f;
        switch ( textAlign )
        {
            case Pivot.Center:
                localPositionX += totalWidth / 2.0f;
                break;

            case Pivot.Right:
                localPositionX += totalWidth;
                break;
        }

        switch ( pivot )
        {
            case Pivot.Center:
                localPositionX -= totalWidth / 2.0f;
                break;

            case Pivot.Right:
                localPositionX -= totalWidth;
                break;
        }

        for ( int i = 0; i < lines.Count; ++i )
        {
            var line = lines[i];
            var pos = line.transform.localPosition;
            pos.x += localPositionX;
            line.transform.localPosition = pos;
        }

        // Awakeで取得した元の位置を基準に、全体を縦方向に中央揃えする
        this.transform.localPosition = new Vector3( defaultLocalPosition.x,
            defaultLocalPosition.y + totalHeight / 2,
            defaultLocalPosition.z );

        // Runs after every row table has been repositioned, so the table layout does not undo the
        // vertical correction.
        AdjustSysFontLabelPosition();
    }

    /// <summary>
    /// 新しい行を作る
    /// </summary>
    private void AddNewLine()
    {
        // Each row is a copy of the row template, added last so it becomes the current row. It
        // starts at the origin with unit scale, which Reposition relies on when it offsets rows.
        GameObject obj = Instantiate( lineBasePrefab ) as GameObject;
        lines.Add( obj );

        obj.transform.parent = this.transform;
        // This control's child count also includes the three template children.
        obj.name = this.transform.childCount.ToString();
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        obj.SetActive( true );
    }

    /// <summary>
    /// 一行の長さを返す
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    private float GetTotalWidth( GameObject line )
    {
        float totalWidth = 0f;

        for ( int i = 0; i < line.transform.childCount; ++i )
        {
            var child = line.transform.GetChild( i );

            // A label adds its relative width times its scale, and a system font label adds its
            // pixel width. A childless object such as a sprite adds its X scale, and an object
            // with children, such as a button, adds its X scale times that of its widest child.
            var uiLabel = child.GetComponent<UILabel>();
            if ( uiLabel != null )
            {
                totalWidth += uiLabel.relativeSize.x * child.localScale.x;
                continue;
            }

            var uiSysFontLabel = child.GetComponent<UISysFontLabel>();
            if ( uiSysFontLabel != null )
            {
                totalWidth += uiSysFontLabel.TextWidthPixels;
                continue;
            }

            if ( child.childCount == 0 )
            {
                totalWidth += child.localScale.x;
                continue;
            }

            // 子を持つ場合は子の最大幅を使う
            float maxScaleX = 0.0f;
            for ( int j = 0; j < child.childCount; ++j )
            {
                if ( maxScaleX < child.GetChild( j ).localScale.x )
                    maxScaleX = child.GetChild( j ).localScale.x;
            }

            totalWidth += child.localScale.x * maxScaleX;
        }

        return totalWidth;
    }

    /// <summary>
    /// rendering completed or not
    /// </summary>
    private bool IsRendered()
    {
        // 行がない場合は描画済みとみなす
        if ( this.lines == null )
        {
            return true;
        }

        foreach ( var node in GetAllNodes() )
        {
            var sysFontLabel = node.GetComponent<UISysFontLabel>();
            // A system font label that has not yet rendered, or a label still waiting for
            // characters, puts layout off to a later frame.
            if ( sysFontLabel != null && !sysFontLabel.IsRendered )
            {
                return false; // まだRenderが終わってない
            }

            var label = node.GetComponent<UILabel>();
            if ( label != null && label.waitingCharacters )
            {
                return false; // まだRenderが終わってない
            }
        }

        return true;
    }

    /// <summary>
    /// Change visibility in IconLabel and it's UIWidgets
    /// </summary>
    private void SetVisibility( bool visible )
    {
        // Only alpha changes, so the rows stay active while they are hidden.
        var alpha = visible ? 1.0f : 0.0f;

        // GetComponentsInChildren skips inactive objects by default, so the hidden templates are
        // left alone.
        var uiWidgets = this.GetComponentsInChildren<UIWidget>();
        foreach ( var uiWidget in uiWidgets )
        {
            uiWidget.alpha = alpha;
        }
    }

    /// <summary>
    /// Collects the child objects of all lines
    /// </summary>
    /// <returns>Child objects of all lines in a single list</returns>
    private List<GameObject> GetAllNodes()
    {
        List<GameObject> objList = new List<GameObject>();

        // If there are no lines, return an empty list
        if ( this.lines == null )
        {
            return objList;
        }

        foreach ( var lineElement in this.lines )
        {
            // Enumerate the child elements of each line
            foreach ( Transform node in lineElement.transform )
            {
                objList.Add( node.gameObject );
            }
        }

        return objList;
    }

    /// <summary>
    /// Adjust SysFontLabel to centering
    /// </summary>
    private void AdjustSysFontLabelPosition()
    {
        foreach ( var node in GetAllNodes() )
        {
            var sysFontLabel = node.GetComponent<UISysFontLabel>();
            if ( sysFontLabel == null )
            {
                continue;
            }

            // Moves a system font label up by half the difference between its rendered height and
            // its font size. Text 40 pixels high at font size 30 moves up 5.
            var d = ( sysFontLabel.TextHeightPixels - sysFontLabel.FontSize ) / 2.0f;

            var localPos = sysFontLabel.transform.localPosition;
            localPos.y += d;
            sysFontLabel.transform.localPosition = localPos;
        }
    }
}
