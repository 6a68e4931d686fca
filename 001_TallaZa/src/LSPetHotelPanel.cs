/*
 * Lists the pets held in the hotel, six per page, using two sets of room objects that trade
 * places. The visible set slides out while the other set is filled with the new page and slides
 * in, and after the tween the outgoing set is turned off. Showing always starts on the last page
 * with the main set in place. The page buttons, Close and paging share the doingAction flag, which
 * blocks new input until a slide finishes. Rooms reporting a change refresh whichever set is
 * showing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// ペットホテル画面
/// </summary>
public class LSPetHotelPanel : SE9UIPanel
{
	
    private const int PAGE_ELEMENT_COUNT = 6;		// 1ページの要素数
    private const float PAGE_SCROLL_TIME = 1.0f;	// ページスクロールの時間
    private List<PlayerPet> hotelPetList;

    private int pageNum;	// 表示ページ数
    private int pageMaxNum;	// 最大ページ数

    private bool doingAction = false;	// アクション実行中かどうか

    public List<LSPetHotelRoom> petHotelRooms;
    public List<LSPetHotelRoom> petSecondHotelRooms;

    /// <summary>
    /// ペットホテル一覧表示部分のルート
    /// ページ送りに使われます
    /// </summary>
    public UnityEngine.GameObject petsMainGameObject;
    /// <summary>
    /// 次ページ送り時に利用される画面部品
    /// </summary>
    public UnityEngine.GameObject petsSecondGameObject;
    /// <summary>
    /// 上部のメニュー部品
    /// </summary>
    public LSPetUIFooterController uiFooter;

    public float animationMaxHeight;
    public float animationDefaultLocalPositionY;
    public float animationMoveOffSet;

    public UnityEngine.GameObject nextPageButton;
    public UnityEngine.GameObject previousPageButton;

    /// <summary>
    /// ドロワーがタップされたことを通知します。
    /// </summary>
    public event Action OnDrawerTapped;

    /// <summary>
    /// Slide end points above and below mainPosition; the outgoing set moves to one while the
    /// incoming set starts from the other.
    /// </summary>
    private UnityEngine.Vector3 topPosition = new UnityEngine.Vector3(0f, 570, 0f);
    private UnityEngine.Vector3 mainPosition = new UnityEngine.Vector3(0f, 0f, 0f);
    private UnityEngine.Vector3 bottomPosition = new UnityEngine.Vector3(0f, -570, 0f);

    /// <summary>
    /// 生成時に１度だけ呼ばれる
    /// </summary>
    protected override void Awake()
    {
        // Both room sets report regular changes here, so a change in either set refreshes the
        // visible one.
        foreach (LSPetHotelRoom room in petHotelRooms)
        {
            room.OnRegularChanged += this.OnRegularChanged;
        }
        foreach (LSPetHotelRoom room in petSecondHotelRooms)
        {
            room.OnRegularChanged += this.OnRegularChanged;
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public override void Reset()
    {
        this.doingAction = false;
        base.Reset();
    }

    /// <summary>
    /// UIウィンドウが開いた時の処理
    /// </summary>
    /// <returns>The show.</returns>
    protected override IEnumerator OnShow()
    {
        this.petsMainGameObject.SetActive(true);
        this.petsMainGameObject.transform.localPosition = this.mainPosition;
        this.petsSecondGameObject.SetActive(false);

        PlayerPetSet playerPetGameInfo = LSGameManager.GameContext.Street.PlayerPets;
        this.hotelPetList = playerPetGameInfo.GetHotelPets().ToList();

        //一ページ目から始まるとページ戻りのボタンが不要なため末尾の値からスタート
        this.pageMaxNum = (int)Math.Ceiling((double)(this.hotelPetList.Count) / PAGE_ELEMENT_COUNT) - 1;
        this.pageNum = pageMaxNum;

        // Because showing starts on the last page, this is false until the player moves back a
        // page.
        this.nextPageButton.SetActive(this.pageMaxNum > this.pageNum);
        this.previousPageButton.SetActive(this.pageNum > 0);
        RefreshMainList();

        yield return StartCoroutine(base.OnShow());
    }

    /// <summary>
    /// パネルを閉じる
    /// </summary>
    public override void Close()
    {
        // Ignored while a page slide runs or after a first close; Reset clears the flag.
        if(this.doingAction)
        {
            return;
        }

        this.doingAction = true;

        base.Close();
    }

    /// <summary>
    /// メイン側を更新する
    /// </summary>
    public void RefreshMainList()
    {
        // The loop covers every room on the page, so rooms without a pet are set empty.
        for(int index = 0; index < PAGE_ELEMENT_COUNT && index < this.petHotelRooms.Count; index++)
        {
            // On page 2, room 0 gets pet 12 and room 5 gets pet 17. A negative index, as on page
            // -1, or one at or past the list's end leaves the room empty.
            int petCount = this.pageNum * PAGE_ELEMENT_COUNT + index;
            if(petCount >= 0 && petCount < this.hotelPetList.Count)
            {
                this.petHotelRooms[index].PutPetInDrawer(this.hotelPetList[petCount], this);
            }
            else
            {
                this.petHotelRooms[index].UpdateDrawerNotExist();
            }
        }
    }

    /// <summary>
    /// セカンドリストを更新する
    /// </summary>
    public void RefreshSecondList()
    {
        // Fills the second room set with the same page mapping, for use when the second set is the
        // one sliding in.
        for(int index = 0; index < PAGE_ELEMENT_COUNT && index < this.hotelPetList.Count; index++)
        {
            int petCount = this.pageNum * PAGE_ELEMENT_COUNT + index;
            if(petCount < this.hotelPetList.Count)
            {
                this.petSecondHotelRooms[index].PutPetInDrawer(this.hotelPetList[petCount], this);
            }
            else
            {
                this.petSecondHotelRooms[index].UpdateDrawerNotExist();
            }
        }
    }

    public void DrawerClick()
    {
        if (this.OnDrawerTapped != null) {
            this.OnDrawerTapped();
        }
    }

    /// <summary>
    /// Refreshes only while the panel is fully opened, and only the set that is currently active.
    /// </summary>
    public void OnRegularChanged(LSPetHotelRoom room = null){
        if(this.State == SE9UIWindowState.Opened){
            if(this.petsMainGameObject.activeSelf){
                this.RefreshMainList();
            } else {
                this.RefreshSecondList();
            }
        }
    }

    #region UIイベントハンドラ
    private void OnNextPageButtonOnClicked()
    {
        if(this.doingAction)
        {
            return;
        }

        // Listeners hear of the page turn before the slide starts.
        if (this.OnDrawerTapped != null) {
            this.OnDrawerTapped();
        }

        this.doingAction = true;
        // pageNum moves before the refresh, so the incoming set shows the new page.
        this.pageNum++;
        this.previousPageButton.SetActive(true);
        this.nextPageButton.SetActive(this.pageNum < this.pageMaxNum);

        // The active set is the visible one: it slides up to topPosition while the other set
        // starts at bottomPosition and slides to the centre. doingAction clears only when the
        // outgoing tween finishes.
        if(this.petsMainGameObject.activeSelf)
        {
            this.petsSecondGameObject.transform.localPosition = this.bottomPosition; 
            this.petsSecondGameObject.SetActive(true);
            this.RefreshSecondList();
            TweenPosition.Begin(this.petsMainGameObject, PAGE_SCROLL_TIME, this.topPosition).onFinished = 
				(UITweener tween) => 
            {
					this.petsMainGameObject.SetActive(false);
					this.doingAction = false;
            };
            TweenPosition.Begin(this.petsSecondGameObject, PAGE_SCROLL_TIME, this.mainPosition);
        }
        else
        {
            // The same slide with the roles swapped, because the main set is the hidden one after
            // an earlier turn.
            this.petsMainGameObject.transform.localPosition = this.bottomPosition;
            this.petsMainGameObject.SetActive(true);
            this.RefreshMainList();
            TweenPosition.Begin(petsMainGameObject, PAGE_SCROLL_TIME, this.mainPosition);
            TweenPosition.Begin(petsSecondGameObject, PAGE_SCROLL_TIME, this.topPosition).onFinished = 
				(UITweener tween) => 
            {
					this.petsSecondGameObject.SetActive(false);
					this.doingAction = false;
            };
        }
    }

    private void OnPreviousPageButtonOnClicked()
    {
        if(this.doingAction)
        {
            return;
        }

        if (this.OnDrawerTapped != null) {
            this.OnDrawerTapped();
        }


        this.doingAction = true;
        this.pageNum--;
        this.nextPageButton.SetActive(true);
        this.previousPageButton.SetActive(this.pageNum > 0);

        // Going back mirrors the next-page slide: the outgoing set moves down and the incoming set
        // comes in from the top.
        if(this.petsMainGameObject.activeSelf)
        {
            this.petsSecondGameObject.transform.localPosition = this.topPosition;
            this.petsSecondGameObject.SetActive(true);
            this.RefreshSecondList();
            TweenPosition.Begin(petsMainGameObject, PAGE_SCROLL_TIME, this.bottomPosition).onFinished = 
                (UITweener tween) => 
            {
                    this.petsMainGameObject.SetActive(false);
                    this.doingAction = false;
            };
            TweenPosition.Begin(petsSecondGameObject, PAGE_SCROLL_TIME, this.mainPosition);
        }
        else
        {
            this.petsMainGameObject.transform.localPosition = this.topPosition;
            this.petsMainGameObject.SetActive(true);
            this.RefreshMainList();
            TweenPosition.Begin(petsMainGameObject, PAGE_SCROLL_TIME, this.mainPosition);
            TweenPosition.Begin(petsSecondGameObject, PAGE_SCROLL_TIME, this.bottomPosition).onFinished = 
                (UITweener tween) => 
            {
                    this.petsSecondGameObject.SetActive(false);
                    this.doingAction = false;
            };
        }
    }

    #endregion
}
