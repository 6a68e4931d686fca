/*
 * Shows the level-up dialog for the level in LevelToShow. Awake caches the sprites and labels of
 * two unlocked-item slots by child path, and OnShow relies on them. OnShow collects the buildings
 * that are displayable on the current street and whose ReleaseLevel equals LevelToShow, in SortNo
 * order. It fills at most two slots, then shows or hides the coin, heart and marble rewards from
 * the LevelPlayer for that level. The OK and close buttons run an optional callback before Close,
 * which queues a server save two frames later. Reset clears the slot atlases and asks the asset
 * bundle manager to unload assets that nothing references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using TallaZa.Data;

/// <summary> レベル解放ダイアログ。 </summary>
public class LSLvUpDialog : SE9UIDialog
{
    /// <summary>
    /// Child paths used with transform.Find. If a prefab object is renamed, Find returns null and
    /// the GetComponent call after it throws.
    /// </summary>
    private const string DIALOG_TITLE_OBJECT_NAME = "LvUpTitleLabel";
    /// <summary>
    /// A slot path is joined with CONTENT_IMAGE or CONTENT_LABEL, for example
    /// "ClipPanel/UnlockedItem1/ContentImageWrapper/ContentImage".
    /// </summary>
    private const string UNLOCKEDITEM_1 = "ClipPanel/UnlockedItem1";
    private const string UNLOCKEDITEM_2 = "ClipPanel/UnlockedItem2";
    private const string CONTENT_IMAGE = "ContentImageWrapper/ContentImage";
    private const string CONTENT_LABEL = "ContentLabel";

    /// <summary>
    /// Distance contentParent is moved along its right axis when exactly one item unlocks. With two
    /// or more items the position goes back to Vector3.zero.
    /// </summary>
    private const float UNLOCKEDITEM_ONE_COUNT = 130f;

    private LSUILabel lvUpTitleLabel;

    /// <summary>
    /// Optional callbacks. Each is invoked before Close, so it runs while the dialog is still open.
    /// </summary>
    public Action OnOkClick;
    public Action OnCloseClick;

    [SerializeField]
    private GameObject contentParent;

    private UISprite contentImage1;
    private UISprite contentImage2;
    private LSUILabel contentLabel1;
    private LSUILabel contentLabel2;
    private List<Building> releaseLevelList;
    /// <summary>
    /// Must be set before the dialog is shown, because both the building filter and the reward
    /// lookup read it.
    /// </summary>
    public int LevelToShow { get; set; }

    /// <summary>
    /// Default uniform scale for a slot's image wrapper. SetImage uses a smaller scale when this
    /// one would make the image 200 or more units tall.
    /// </summary>
    public float imageRate = 0.33f;

    public GameObject rewordCoinIcon;

    public LSUILabel rewardsCoin;

    public GameObject rewordMarbleIcon;

    public LSUILabel rewardsMarble;

    public GameObject rewordsHeartIcon;

    public LSUILabel rewardsHeart;

    public LSUILabel newMessageLabel;

    public GameObject notRekeaseLabel;

    protected override void Awake()
    {
        base.Awake();
        // Runs once per instance, so OnShow and SetImage can use these references without looking
        // them up again.
        this.contentImage1 = transform.Find(string.Format("{0}/{1}", UNLOCKEDITEM_1, CONTENT_IMAGE)).GetComponent<UISprite>();
        this.contentLabel1 = transform.Find(string.Format("{0}/{1}", UNLOCKEDITEM_1, CONTENT_LABEL)).GetComponent<LSUILabel>();

        this.contentImage2 = transform.Find(string.Format("{0}/{1}", UNLOCKEDITEM_2, CONTENT_IMAGE)).GetComponent<UISprite>();
        this.contentLabel2 = transform.Find(string.Format("{0}/{1}", UNLOCKEDITEM_2, CONTENT_LABEL)).GetComponent<LSUILabel>();
    }

    protected override IEnumerator OnShow()
    {
        List<Building> releaseLevelList = new List<Building>();
        //解放されるアイテムを所有しているか
        //今のレベルより低い場合はアイテムが見れないのでリリースレベルを確認

        foreach (var data in LSGameManager.GameContext.Buildings.OrderBy(r => r.SortNo))
        {
            if (data.IsDisplayable(LSGameManager.GameContext.Street) &&
                data.ReleaseLevel == LevelToShow)
            {
                releaseLevelList.Add(data);
                SE9Logger.LogDebug(data.Name + "data.buildingsData.name");
            }
        }

        lvUpTitleLabel = transform.Find(DIALOG_TITLE_OBJECT_NAME).GetComponent<LSUILabel>();
        string lvUpTitleLabelStr = string.Format(Localization.instance.Get("LevelUp_Gohoubi"), this.LevelToShow);
        this.SetLabel(lvUpTitleLabel, lvUpTitleLabelStr);
     

        // 解放されるアイテムを取得して表示。
        if (releaseLevelList.Count == 1)
        {
            // A single item is shifted 130 units so it is not drawn in its two-item position. Slot
            // 2 is then cleared so nothing from an earlier show of a reused dialog stays visible.
            contentParent.transform.localPosition = contentParent.transform.right * UNLOCKEDITEM_ONE_COUNT;
            this.SetLabel(this.contentLabel1, releaseLevelList[0].Name);
            this.SetImage(releaseLevelList[0], this.contentImage1);

            //2つ目の枠を初期化する
            this.ResetText(this.contentLabel2);
            this.ResetAtlas(this.contentImage2);
            this.contentImage2.atlas = null;
            newMessageLabel.enabled = true;
            notRekeaseLabel.SetActive(false);
        }
        else if (releaseLevelList.Count >= 2)
        {
            contentParent.transform.localPosition = Vector3.zero;
            this.SetLabel(this.contentLabel1, releaseLevelList[0].Name);
            this.SetLabel(this.contentLabel2, releaseLevelList[1].Name);
            this.SetImage(releaseLevelList[0], this.contentImage1);
            this.SetImage(releaseLevelList[1], this.contentImage2);
            newMessageLabel.enabled = true;
            notRekeaseLabel.SetActive(false);
        }
        else
        {
            // With no unlocked building, both slots are emptied, newMessageLabel is hidden and
            // notRekeaseLabel is shown instead.
            this.ResetText(this.contentLabel1);
            this.ResetAtlas(this.contentImage1);

            this.ResetText(this.contentLabel2);
            this.ResetAtlas(this.contentImage2);
            newMessageLabel.enabled = false;
            notRekeaseLabel.SetActive(true);
        }

        //解放されるパターンの接続
        LevelPlayer lvData = LSGameManager.GameContext.LevelPlayers.FindByLevel(this.LevelToShow);
        // A reward with no value counts as 0, and a zero reward hides both its label and its icon.
        // For example, RewardsCoin null gives coin 0, so the coin label and icon are hidden.
        // RewardsCoin 500 shows "500".
        int coin = lvData.RewardsCoin.HasValue ? (int)lvData.RewardsCoin.Value : 0;
        if (coin == 0)
        {
            rewardsCoin.gameObject.SetActive(false);
            rewordCoinIcon.SetActive(false);
        }
        else
        {
            rewardsCoin.gameObject.SetActive(true);
            rewordCoinIcon.SetActive(true);
            rewardsCoin.text = coin.ToString();
        }
        var heart = lvData.RewardsHeart.HasValue ? lvData.RewardsHeart.Value : 0;
        if (heart == 0)
        {
            rewardsHeart.gameObject.SetActive(false);
            rewordsHeartIcon.SetActive(false);
        }
        else
        {
            rewardsHeart.gameObject.SetActive(true);
            rewordsHeartIcon.SetActive(true);
            rewardsHeart.text = heart.ToString();
        }
        int marble = lvData.RewardsMarble.HasValue ? (int)lvData.RewardsMarble.Value : 0;
        if (marble == 0)
        {
            rewardsMarble.gameObject.SetActive(false);
            rewordMarbleIcon.SetActive(false);
        }
        else
        {
            rewardsMarble.gameObject.SetActive(true);
            rewordMarbleIcon.SetActive(true);
            rewardsMarble.text = marble.ToString();
        }
        // The base show runs last, so the dialog opens with its content already filled in.
        yield return StartCoroutine(base.OnShow());

    }

    /// <summary>
    /// Detaching the atlases removes the slot sprites' references, so the delayed unload below can
    /// free them.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        if (contentImage1 != null)
        {
            contentImage1.atlas = null;
        }
        if (contentImage2 != null)
        {
            contentImage2.atlas = null;
        }

        // NOTE: SpriteのAtlasをnullにしても、UnloadAllUnusedAssetsなどを呼ばない限りアトラスが残り続ける症状を確認。
        // 　　　アトラスがメモリを激しく圧迫している模様。暫定対応。
        SE9Singleton<LSAssetBundleManager>.Instance.DelayToUnloadAllWithNoReferences();
    }

    private void ResetText(LSUILabel label)
    {
        label.text = string.Empty;
    }

    private void ResetAtlas(UISprite sprite)
    {
        sprite.atlas = null;
    }

    /// <summary>
    /// MakePixelPerfect sizes the sprite to its pixel size, and the code reads localScale.y as the
    /// image height. The wrapper is then scaled so that the shown height stays under 200. For
    /// example, with imageRate 0.33 and height 300, 99 is under 200, so the scale is 0.33. With
    /// height 800, 264 is not under 200, so the scale is 200/800 = 0.25 and the shown height is
    /// 200.
    /// </summary>
    private void SetImage(Building buildingData, UISprite contentImage)
    {

        buildingData.LoadShopMenuImageSpriteTo(contentImage);
        contentImage.MakePixelPerfect();

        //1.想定のスケールファクター * calclatedHeigntの値が最大値以下の場合は想定のスケールファクターを
        if (imageRate * contentImage.transform.localScale.y < 200f)
        {
            contentImage.transform.parent.localScale = new Vector3(imageRate, imageRate, 1.0f);
        }
        else
        {
            //2.cinntentImage.transform.localScale.yが大きすぎる場合はCotentImageのY座標が200になるように
            var calclatedScale = 200f / contentImage.transform.localScale.y;
            contentImage.transform.parent.localScale = new Vector3(calclatedScale, calclatedScale, 1.0f);

        }
    }

    private void SetLabel(LSUILabel obj, string message)
    {
        obj.text = message;
    }

    //OKボタン押下で遷移を終了する
    private void Ok_Click(GameObject sender)
    {
        if (OnOkClick != null)
        {
            OnOkClick.Invoke();
        }

        this.Close();
    }

    //閉じるボタン押下で遷移を終了する
    private void Close_Click(GameObject sender)
    {
        if (OnCloseClick != null)
        {
            OnCloseClick.Invoke();
        }

        this.Close();
    }

    /// <summary>
    /// The save is deferred two frames, with this dialog passed as the owner. base.Close runs right
    /// away.
    /// </summary>
    public override void Close()
    {
        SE9UnityTools.CallAfterFrames(2, () =>
        {
            LSGameManager.GameContext.SaveToServer();
        }, this);
        base.Close();
    }

}
