/*
 * Drives the home-screen panel that shows the current friend's street and the next friend to
 * visit, along with hearts, help text and the help-reset countdown. Show either reuses the cached
 * friend list or loads it, ranks it through LSRankingManager and sorts it with
 * LSFriendHelpManager, and then ConstructWindow fills the UI from that list. The current friend is
 * located in the list by the game manager's NowUserId, and the next friend is the entry that
 * follows it. A repeating invoke either shows the player's heart count or counts down to the next
 * help reset. CancelShow marks the show as cancelled and hides the panel's children whenever
 * loading or lookup fails.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LSHomePanel : MonoBehaviour
{
    private const string PREFAB_PATH = "UI/Etc/LSHomePanel";
    private static LSHomePanel instance;
    public GameObject harapekoIcon;
    public UITexture nowFriendTexture;
    public LSIconLabelController friendStreetTitle;
    public GameObject nextFriendComponent;
    public UITexture nextFriendTexture;
    public GameObject nextFriendHeartIcon;
    public LSUILabel heartNumLabel;
    public LSUILabel nextResetHelpTimeLabel;
    public GameObject helpTextObject;
    public LSUILabel postIconText;
    public GameObject nowFriendTextureLoadingAnimation;
    public GameObject nextFriendTextureLoadingAnimation;
    public UISysFontLabel nextFriendName;
    public SE9UITable iconLabelsTable;
    public UILabel preIconLabel;
    public GameObject clockIcon;
    public GameObject coinIcon;
    public GameObject houseIcon;
    public BoxCollider[] BusttonBoxColliders;
    
    /// <summary>
    /// Friends in the order the help manager sorted them; it is filled by
    /// LoadFriendsAndConstructWindow and emptied only by Initialize.
    /// </summary>
    private List<LSFriend> friendDataList = new List<LSFriend>();
    /// <summary>
    /// Set only after a successful ranking load, so a fallback to the NonpuList leaves it false and
    /// the next Show loads again.
    /// </summary>
    private bool isLoaded;
    private LSFriendProfile nowFriendContainer;
    private LSFriend nowFriendData;
    private LSFriendProfile nextFriendContainer;
    private LSFriend nextFriendData;
    /// <summary>
    /// Set by CancelShow and checked at the end of Show, so a failure during construction leaves
    /// the children hidden.
    /// </summary>
    private bool isCanceled;
    /// <summary>
    /// Cached deadline for the countdown label; clearing it to null makes the next tick recompute
    /// it from the help manager.
    /// </summary>
    private DateTime? nextResetHelpTime;

    /// <summary>
    /// Lazy singleton that first looks for an existing panel in the scene and otherwise
    /// instantiates the prefab under the object tagged Root2d; it returns null when neither exists.
    /// </summary>
    static public LSHomePanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LSHomePanel>();
            }

            if (instance == null)
            {
                GameObject root2d = GameObject.FindWithTag("Root2d");
                if (root2d != null)
                {
                    GameObject loadPanel = Resources.Load<GameObject>(PREFAB_PATH);
                    GameObject obj = NGUITools.AddChild(root2d, loadPanel);
                    instance = obj.GetComponent<LSHomePanel>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Registers this object as the instance, then hides itself so the panel stays invisible after
    /// being instantiated until Show is called.
    /// </summary>
    protected void Awake()
    {
        instance = this;
        nowFriendTextureLoadingAnimation.SetActive(false);
        nextFriendTextureLoadingAnimation.SetActive(false);
        Hide();
    }

    /// <summary>
    /// Clears the loaded flag and the list so that the next Show fetches and ranks friends again.
    /// </summary>
    public void Initialize()
    {
        isLoaded = false;
        friendDataList = new List<LSFriend>();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        isCanceled = false;
        // Hide removes this handler again, so each Show is expected to be paired with a Hide.
        LSGameManager.GameContext.Player.OnHeartChanged += UpdateHeartNum;

        if (isLoaded)
        {
            ConstructWindow();
        }
        else
        {
            LoadFriendsAndConstructWindow();
        }

        // Children are turned off and back on only if construction did not call CancelShow. The
        // ranking callback can still cancel the show later, after this point.
        SetActivityToChildren(false);
        if (!isCanceled)
        {
            SetActivityToChildren(true);
        }

        if(iconLabelsTable != null)
        {
            iconLabelsTable.Reposition();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        LSGameManager.GameContext.Player.OnHeartChanged -= UpdateHeartNum;
        CancelInvoke("UpdateNextResetHelpTime");
    }

    private void SetActivityToChildren(bool beActive)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(beActive);
        }
    }
    
    /// <summary>
    /// Enables the button colliders, then builds the friend list. If the friend cache is not ready,
    /// it uses the NonpuList directly and constructs the window at once without marking the data as
    /// loaded. Otherwise it loads ranking scores for game-playing friends asynchronously; a failed
    /// load cancels the show, and a successful one appends the help-sorted friends and constructs
    /// the window inside the callback.
    /// </summary>
    private void LoadFriendsAndConstructWindow()
    {
        SetActiveButtonBoxColliders(true);

        var friendManager = LSFriendManager.Instance;
        List<LSFriend> sourceList;
        if(friendManager.Cached)
        {
            const LSFriendManager.FriendFilterType filter = LSFriendManager.FriendFilterType.OnlyGamePlayers;
            sourceList = friendManager.GetAllFromCache(true, filter).ToList();
        }
        else
        {
            Debug.LogWarning("Friend data not yet loaded. Use nonpu-list instead.");
            friendDataList = friendManager.NonpuList;
            ConstructWindow();
            return;
        }

        var rankingManager = LSRankingManager.Instance;
        rankingManager.LoadRankingScore(false, sourceList).Callback((bool succeeded, Dictionary<LSFriend, GetRankingContainer> rankingScoreDic, object error) =>
        {
            if (!succeeded)
            {
                CancelShow();
                return;
            }
            
            var helpManager = LSFriendHelpManager.Instance;
            IEnumerable<LSFriend> friends = helpManager.SortFriends(rankingScoreDic);
            foreach(LSFriend friend in friends)
            {
                friendDataList.Add(friend);
            }
            
            isLoaded = true;
            ConstructWindow();
        });
    }

    private void ShowFrineClick()
    {
        LSDialogGoFriendTown dialog = SE9UIManager.CreateWindow<LSDialogGoFriendTown>(string.Empty);
        dialog.Show();
    }
    
    /// <summary>
    /// Shows the friend-street error dialog and hides every child so that no half-built panel
    /// remains visible.
    /// </summary>
    private void CancelShow()
    {
        LSGameManager.Instance.ShowErrorDialogForGoToFriendStreet();
        isCanceled = true;
        SetActivityToChildren(false);
    }
    
    /// <summary>
    /// Walks the sorted list and starts collecting at the entry whose playerId equals NowUserId, so
    /// the collected list holds that entry and every later one. Once that entry is removed, index 0
    /// is the next friend to visit. For example, with the order [A, B, C] and NowUserId equal to B,
    /// the collected list is [B, C], so the current friend is B and the next friend is C. If no
    /// entry matches, the show is cancelled.
    /// </summary>
    public void ConstructWindow()
    {
        List<LSFriend> friendDataListWithoutMyself = new List<LSFriend>();
        bool isInFriend = false;
        
        foreach (var friendData in friendDataList)
        {
            if (friendData.playerId == LSGameManager.Instance.NowUserId())
            {
                isInFriend = true;
            }

            if (isInFriend)
            {
                friendDataListWithoutMyself.Add(friendData);
            }
        }

        nowFriendData = friendDataListWithoutMyself.Find(val => val.playerId == LSGameManager.Instance.NowUserId());

        if (nowFriendData == null)
        {
            CancelShow();
            return;
        }
        nowFriendContainer = nowFriendData.LineProfile;
        friendDataListWithoutMyself.Remove(nowFriendData);

        var localize = Localization.instance;
        string streetTitle = localize.Get("FriendNoYaneura_Yaneura");
        // Player id 2 gets the fixed no-photo texture and the localized Common_Nonpu name instead
        // of a profile image fetch.
        if(LSGameManager.Instance.NowUserId() == 2)
        {
            friendStreetTitle.SetValue(string.Format(streetTitle, localize.Get("Common_Nonpu")));
            nowFriendTexture.mainTexture = Resources.Load("Texture/NoPhotoIcon") as Texture2D;
            nowFriendTextureLoadingAnimation.SetActive(false);
        }
        else
        {
            nowFriendTextureLoadingAnimation.SetActive(true);
            nowFriendTexture.gameObject.SetActive(false);
            // The image arrives through a callback. The null check covers the case where the
            // texture widget has been destroyed before the image loaded, and the loading animation
            // keeps running if no texture comes back.
            nowFriendContainer.GetProfileImage(texture =>
            {
                if (texture != null && nowFriendTexture != null)
                {
                    nowFriendTexture.gameObject.SetActive(true);
                    nowFriendTexture.mainTexture = texture;
                    nowFriendTextureLoadingAnimation.SetActive(false);
                }
            });
            friendStreetTitle.SetValue(string.Format(streetTitle, nowFriendContainer.GetDisplayName(16)));
        }

        // With no friend after the current one, the next-friend widget and its loading animation
        // are hidden.
        if (friendDataListWithoutMyself.Count > 0)
        {
            nextFriendComponent.SetActive(true);
            nextFriendData = friendDataListWithoutMyself[0];
            nextFriendContainer = nextFriendData.LineProfile;            
            nextFriendName.Text = SE9Utility.Instance.TrimByte(nextFriendContainer.profile.GetDisplayName(), 10);
            if (nextFriendData.playerId == 2)
            {
                nextFriendTextureLoadingAnimation.SetActive(true);
                nextFriendTexture.mainTexture = Resources.Load("Texture/NoPhotoIcon") as Texture2D;
                nextFriendTextureLoadingAnimation.SetActive(false);
            }
            else
            {
                nextFriendTextureLoadingAnimation.SetActive(true);
                nextFriendTexture.gameObject.SetActive(false);
                nextFriendContainer.GetProfileImage(texture =>
                {
                    if (texture != null && nextFriendTexture != null)
                    {
                        nextFriendTexture.gameObject.SetActive(true);
                        nextFriendTexture.mainTexture = texture;
                        nextFriendTextureLoadingAnimation.SetActive(false);
                    }
                });
            }
        }
        else
        {
            nextFriendComponent.SetActive(false);
            nextFriendTextureLoadingAnimation.SetActive(false);
        }

        LSFriendHelpManager friendHelpManager = LSFriendHelpManager.Instance;
        // The heart badge appears only when there is a next friend and the help manager says that
        // friend can be helped.
        if (nextFriendData != null && friendHelpManager.CanHelpFriend(nextFriendData.playerId))
        {
            nextFriendHeartIcon.SetActive(true);
        }
        else
        {
            nextFriendHeartIcon.SetActive(false);
        }

        // Clearing the cached deadline and cancelling any running countdown keeps repeated
        // constructions from stacking timers.
        nextResetHelpTime = null;
        CancelInvoke("UpdateNextResetHelpTime");
        if (friendHelpManager.CanHelpFriend(LSGameManager.Instance.NowUserId()))
        {
            heartNumLabel.gameObject.SetActive(true);
            nextResetHelpTimeLabel.gameObject.SetActive(false);
            UpdateHeartNum();
        }
        else
        {
            // Starts immediately and then ticks once per second until the deadline passes.
            InvokeRepeating("UpdateNextResetHelpTime", 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Polls every frame for a harapeko that is in the Staying state. The icon table is
    /// repositioned only when the icon's visibility actually flips.
    /// </summary>
    void Update()
    {
        HarapekoManager harapekoManager = HarapekoManager.Instance;
        bool enableHarapeko;
        if(harapekoManager.ActiveHarapeko != null && harapekoManager.ActiveHarapeko.State == HarapekoObjectState.Staying)
        {
            enableHarapeko = true;
        }
        else
        {
            enableHarapeko = false;
        }
        
        if(harapekoIcon.gameObject.activeSelf != enableHarapeko)
        {
            harapekoIcon.gameObject.SetActive(enableHarapeko);
            iconLabelsTable.Reposition();
        }

    }
    /// <summary>
    /// Swaps the heart label for the countdown label and shows the time left until the next help
    /// reset.
    /// </summary>
    private void UpdateNextResetHelpTime()
    {
        if (heartNumLabel.gameObject.activeSelf)
        {
            heartNumLabel.gameObject.SetActive(false);
        }

        if (!nextResetHelpTimeLabel.gameObject.activeSelf)
        {
            nextResetHelpTimeLabel.gameObject.SetActive(true);
        }

        if (nextResetHelpTime == null)
        {
            // The next reset is the latest reset time plus 24 hours; it is computed once and then
            // reused on every tick.
            nextResetHelpTime = LSFriendHelpManager.Instance.GetLatestResetHelpTime().AddHours(24);
        }

        var timeSpan = nextResetHelpTime.Value - LSDateTime.JapanNow;
        // TimeSpan.ToString gives values such as "05:12:33.1234567", so the first 8 characters
        // leave "05:12:33".
        nextResetHelpTimeLabel.text = Localization.instance.Get("FriendNoYaneura_Ato") + timeSpan.ToString().Substring(0, 8);
        // Once the deadline has passed, it stops all invokes on this component and reinitialises
        // the help manager.
        if(timeSpan.TotalSeconds < 0)
        {
            nextResetHelpTime = null;
            CancelInvoke();
            LSFriendHelpManager.Instance.Init();
        }
    }

    private void OnClickNextFriendIcon()
    {
        Hide();
        LSGameManager.Instance.ChangeFriendScene(nextFriendData.playerId);
    }

    /// <summary>
    /// Runs from the player's heart-change event and from ConstructWindow. It restores the heart
    /// label and hides the countdown.
    /// </summary>
    private void UpdateHeartNum()
    {
        if (!heartNumLabel.gameObject.activeSelf)
        {
            heartNumLabel.gameObject.SetActive(true);
        }

        if (nextResetHelpTimeLabel.gameObject.activeSelf)
        {
            nextResetHelpTimeLabel.gameObject.SetActive(false);
        }

        heartNumLabel.text = LSGameManager.GameContext.Player.Heart.ToString();
    }

    /// <summary>
    /// Each text label is shown only when its text is non-empty. Each icon is shown only when
    /// showIcons is set and the help manager's count for that icon is above zero. The table is
    /// repositioned afterwards to close the gaps.
    /// </summary>
    public void SetHelpText(string preText, string postText, bool showIcons)
    {
        preIconLabel.text = preText;
        preIconLabel.gameObject.SetActive(!string.IsNullOrEmpty(preText));
        postIconText.text = postText;
        postIconText.gameObject.SetActive(!string.IsNullOrEmpty(postText));

        var friendHelpManager = LSFriendHelpManager.Instance;
        coinIcon.SetActive(showIcons && friendHelpManager.friendHelpCoinIconNum > 0);
        clockIcon.SetActive(showIcons && friendHelpManager.friendHelpClockIconNum > 0);
        houseIcon.SetActive(showIcons && friendHelpManager.friendHelpHouseIconNum > 0);
        iconLabelsTable.Reposition();
    }

    public void HideHelpText()
    {
        helpTextObject.SetActive(false);
    }
    
    /// <summary>
    /// Switches to the player's own street and resets the loaded state, so the next Show rebuilds
    /// the friend list.
    /// </summary>
    public void OnSkip()
    {
        LSGameManager.Instance.ChangeFriendScene(LSGameManager.GameContext.Player.Id);
        Initialize();
        Hide();
    }

    protected void OnDestroy()
    {
        // The heart handler is removed only when no level is loading and the application is not
        // quitting.
        if (!Application.isLoadingLevel && !LSGameManager.applicationQuit)
        {
            LSGameManager.GameContext.Player.OnHeartChanged -= UpdateHeartNum;
        }
        CancelInvoke();
    }

    /// <summary>
    /// Enables or disables every collider in BusttonBoxColliders.
    /// </summary>
    public void SetActiveButtonBoxColliders(bool isActive)
    {
        foreach (BoxCollider buttonBoxCollider in BusttonBoxColliders)
        {
            buttonBoxCollider.enabled = isActive;
        }
    }
}
