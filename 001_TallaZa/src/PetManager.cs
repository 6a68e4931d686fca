/*
 * Manages the player's growing pet and the pet objects shown on the street. GetPlayerPetData
 * caches the egg or larva being raised from the street context. Experience and level changes, the
 * timed evolution from egg to larva to adult, and name or walk/hotel changes all write to that
 * record, raise OnParameterChanged and then save the game context. LateUpdate polls the evolution
 * timer every frame, and visible Pet objects come from a pool and are tracked in petList. A pet
 * going out to a friend is followed by a chain of ComeBackPet coroutines that reschedule
 * themselves until the visit ends. Initialize must run before other members, since it sets the
 * street context, the lists and the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;
using System.Linq;

public class PetManager : SE9Singleton<PetManager>
{
	/// <summary>
	/// Highest level a parameter can reach. LevelUpToBeChecked stops raising at this level, and
	/// SetExperienceValue stores positive experience as 0 once it is reached.
	/// </summary>
	public int PET_PARAMETER_LEVEL_MAX=3;
	public int PET_PARAMETER_NUM = 4;
	public int PET_ACTION_NUM = 3;
	// pet_actions ids of the actions on one's own pet, in the order of its action buttons.
	public const int ACTION_TSUNTSUN = 1;
	public const int ACTION_FLASK = 2;
	public const int ACTION_GIVE_MEAL = 3;

    /// <summary>
    /// Raised after any change to the cached pet's data, always before SaveChanges is called.
    /// </summary>
    public event Action OnParameterChanged;
    /// <summary>
    /// Raised by StartEvolution after the save; EvolutionLarva and EvolutionPet raise
    /// OnEndEvolution when the timer has run out.
    /// </summary>
    public event Action OnStartEvolution;
    public event Action OnEndEvolution;
    
    /// <summary>
    /// Master-table row for PlayerEggOrLarva's current form: the egg row while it is an egg or
    /// evolving to larva, and the larva row while it is a larva or evolving to adult. It is null
    /// when there is no such pet or the status matches neither case.
    /// </summary>
    public PetData EggOrLarvaTableItem { get; private set; }
    /// <summary>
    /// The egg or larva being raised, refreshed by GetPlayerPetData. Most data methods below read
    /// or write it without a null check, so it must be set before they are called.
    /// </summary>
    public PlayerPet PlayerEggOrLarva { get; private set; }
	public List<PetNoticeModel> PetNoticeModels { get; private set; }
	
	/// <summary>
	/// Seconds to wait before trying the lost-pet step again when no usable friend is found or the
	/// API call does not succeed.
	/// </summary>
	private const float LOST_CONNECT_RETRY_TIME = 60.0f;

    /// <summary>
    /// Localization keys for the going-out dialogs shown by GoOutPet and NotifyPetHasVisited.
    /// </summary>
    private const string ODEKAKE_SUCCESS_TITLE_KEY = "Pet_Odekake_Success_Title";
    private const string ODEKAKE_SUCCESS_MESSAGE_KEY = "Pet_Odekake_Success_Message";
    private const string ODEKAKE_ERROR_CANCEL_TITLE_KEY = "Pet_Odekake_Error_Cancel_Title";
    private const string ODEKAKE_ERROR_CANCEL_MESSAGE_KEY = "Pet_Odekake_Error_Cancel_Message";
    private const string ODEKAKE_ERROR_RESTART_GAME_TITLE_KEY = "Pet_Odekake_Error_RestartGame_Title";
    private const string ODEKAKE_ERROR_RESTART_GAME_MESSAGE_KEY = "Pet_Odekake_Error_RestartGame_Message";

    private PlayerPetSet playerPetsGameInfo;
    private SE9GenericObjectPool<Pet> petsPool;
    /// <summary>
    /// Pet objects currently taken from petsPool and shown. Each entry leaves the list only through
    /// SavePoolObject, so objects are never lost from the pool.
    /// </summary>
    private List<Pet> petList;
    private LSGameManager gameManager;
    private StreetContext myStreetInfo;
	/// <summary>
	/// Set at Initialize when the own pet has just gone out; OnPlayButtonPushed consumes it once.
	/// </summary>
	private bool shouldNotifyPetHasVisited;

	/// <summary>
	/// Index into petList of the pet last returned by GetFocusPet.
	/// </summary>
	private int petFocusCount = 0;
    
	/// <summary>
	/// True while the own pet is out visiting. GoOutPet sets it and UpdateGoneOutStatus recomputes
	/// it from the visit set; ComeBackPet() and the resume handling do nothing without it.
	/// </summary>
	public bool petHasGoneOut = false;
	
	void Start()
	{
	}

	public void Initialize()
    {
        petList = new List<Pet>();
        // myStreetInfo must be set before GetPlayerPetData, which reads the pet set from it.
        myStreetInfo = LSGameManager.GameContext.Street;
        GetPlayerPetData();
		// The list is created before CreateNoticeData, which clears and fills it.
		PetNoticeModels = new List<PetNoticeModel>();
	    CreateNoticeData();
        petsPool = new SE9GenericObjectPool<Pet>();
        // Each new pool item is instantiated from the Pet prefab as a child of the characters
        // object.
        petsPool.CreateLogic = () =>
        {
            var prefab = Resources.Load ("Prefab/Pet/Pet") as GameObject;
            var go = NGUITools.AddChild(LSGameManager.Instance.characters, prefab);
            return go.GetOrAddComponent<Pet>();
        };
        petsPool.DestroyLogic = go =>
        {
            UnityEngine.Object.Destroy(go);
        };

		// Visits delivered with the auth response are merged into the visit set; a missing list is
		// treated as empty.
		var visits = SE9Singleton<AuthResponseStore>.Instance.PlayerPetVisits ?? Enumerable.Empty<PlayerPetVisit>();
		bool hasMyPetVisit;
		UpdatePlayerPetVisits(visits, out hasMyPetVisit);
		// If the merge shows the own pet has just gone out, the notice dialog waits until the play
		// button is pushed.
		if (hasMyPetVisit)
		{
			shouldNotifyPetHasVisited = true;
			LSGameManager.OnPlayButtonPushed += OnPlayButtonPushed;
		}
		
		this.UpdateGoneOutStatus();
		
		gameManager = LSGameManager.Instance;
		// This subscription is removed in OnDestroy.
		gameManager.OnBeforeSceneSwitched += OnSceneSwitched;
    }
	
	/// <summary>
	/// Takes a pet from the pool, activates it and places it under the characters object at the
	/// lane2 position for section offset 0. Callers then move it to the pet house X.
	/// </summary>
	public Pet GetPoolObject()
	{
		var go = petsPool.Get(false);
		go.gameObject.SetActive(true);
		go.transform.parent = LSGameManager.Instance.characters.transform;
		go.transform.localPosition = LSMoveObjectUtil.CalcSectionLanePosition(0.0f, Lane.lane2);
		return go;
	}
	
	/// <summary>
	/// Returns a pet to the pool deactivated and parented under this manager. Callers must also
	/// drop it from petList.
	/// </summary>
	public void SavePoolObject(Pet obj)
	{
		obj.gameObject.SetActive(false);
		obj.transform.parent = transform;
		petsPool.Save(obj);
	}

	/// <summary>
	/// The status is moved to the matching waiting state before EvolutionLarva or EvolutionPet is
	/// called. The next frame then no longer matches the EvolveFor case, so each evolution finishes
	/// once.
	/// </summary>
	void LateUpdate()
	{
		if(this.PlayerEggOrLarva != null)
		{
			if (this.PlayerEggOrLarva.Status == pet_status.EvolveForLarva && this.GetRemainEvolutionTime() == 0)
			{
				this.PlayerEggOrLarva.Status = pet_status.EvolveWaitingForLarva;
				EvolutionLarva();
			}
			else if (this.PlayerEggOrLarva.Status == pet_status.EvolveForPet && this.GetRemainEvolutionTime() == 0)
			{
				this.PlayerEggOrLarva.Status = pet_status.EvolveWaitingForPet;
				EvolutionPet();
			}
			
		}
	}

	#region Data
	/// <summary>
	/// Re-reads the egg or larva from the street's pet set. Both cached properties are reset first,
	/// so when GetEggOrLarva returns null both stay null.
	/// </summary>
	public void GetPlayerPetData()
	{
		this.playerPetsGameInfo = this.myStreetInfo.PlayerPets;

		this.PlayerEggOrLarva = null;
		this.EggOrLarvaTableItem = null;

		var playerPet = playerPetsGameInfo.GetEggOrLarva();
		if (playerPet != null) {
			this.PlayerEggOrLarva = playerPet;
			PetData tableItem = null;
	        // While evolving to larva the pet still shows as its egg, so EggId is used; the
	        // statuses from Larva through waiting-for-adult use LarvaId. Any other status leaves
	        // EggOrLarvaTableItem null.
	        switch (this.PlayerEggOrLarva.Status)
	        {
	            case pet_status.Egg:
	            case pet_status.EvolveForLarva:
	            case pet_status.EvolveWaitingForLarva:
	                tableItem = GetPetTableItem(playerPet.EggId.Value);
	                break;
	            case pet_status.Larva:
	            case pet_status.EvolveForPet:
	            case pet_status.EvolveWaitingForPet:
	                tableItem = GetPetTableItem(playerPet.LarvaId.Value);
	                break;
	            default:
	                break;
	        }
	        if(tableItem != null)
	        {
		        this.EggOrLarvaTableItem = tableItem;
	        }
		}
    }

    public PetData GetPetTableItem(int petId) {
	    return LSGameManager.GameContext.PetData.Get(petId);
    }

    public PetEvent GetActiveEvent()
    {
	    return myStreetInfo.PetEvents.GetActiveEvent();
    }
    
    /// <summary>
    /// Draws an egg from the active event. It returns null when no event is active or the draw
    /// yields nothing; otherwise it records one egg in the activities, creates the pet and logs it.
    /// </summary>
    public PlayerPet DrawEggLot()
    {
        PetEvent _event = GetActiveEvent();
        if (_event != null)
        {
            PetData petTableItem = _event.DrawEggLot();
            if (petTableItem == null)
            {
                return null;
            }

            myStreetInfo.PlayerActivities.GetEgg(1);
            PlayerPet newPlayerPet = CreatePet(petTableItem, _event);

			APISingletonModel<LogActionAPI>.Instance.LogPetGetEgg(newPlayerPet.Id, newPlayerPet.EggMasterData.Id);

            return newPlayerPet;
        }
        return null;
    }

    /// <summary>
    /// Picks a personality id uniformly at random from all entries of the personality table.
    /// </summary>
    public int DrawPersonalitieLot()
    {
        var all_personalities = LSGameManager.GameContext.PetPersonalities.ToList();
        var count = all_personalities.Count;

        System.Random rnd = new System.Random();

        var index = rnd.Next(count);

        return all_personalities[index].Id;
    }

    /// <summary>
    /// Evolution needs every one of the four parameters at level 1 or more.
    /// </summary>
    public bool IsEvolutionPossible()
    {
	    if (this.GetParameterLevel(1) >= 1 && this.GetParameterLevel(2) >= 1 && this.GetParameterLevel(3) >= 1 && this.GetParameterLevel(4) >= 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Looks at PetEvolutions rows that match the pet's ParameterPatternId and have its current
    /// form id as BeforePetId. It returns the first target row with the expected next state: an egg
    /// (EggId) must lead to a Larva row and a larva (LarvaId) to a WalkInStreet row. Any other
    /// status searches with id 0 and state None, and null is returned when nothing matches.
    /// </summary>
    public PetData GetEvolution()
    {
        var pattern_id = this.PlayerEggOrLarva.ParameterPatternId;
        var evolution_before_pet_status = pet_status.None;
        var evolution_before_pet_id = 0;

        if (this.PlayerEggOrLarva.Status == pet_status.Egg)
        {
            evolution_before_pet_status = pet_status.Larva;
            evolution_before_pet_id = this.PlayerEggOrLarva.EggId.Value;
        }
        else if (this.PlayerEggOrLarva.Status == pet_status.Larva)
        {
            evolution_before_pet_status = pet_status.WalkInStreet;
            evolution_before_pet_id = this.PlayerEggOrLarva.LarvaId.Value;
        }

        var pet_evolution_item = LSGameManager.GameContext.PetEvolutions;

        foreach (var evolution_item in pet_evolution_item.Where(x => x.PetParameterPatternId == pattern_id && x.BeforePetId == evolution_before_pet_id))
        {
            var pet_item = this.GetPetTableItem(evolution_item.AfterPetId);
            if (pet_item != null && pet_item.PetState ==evolution_before_pet_status)
            {
                return pet_item;
            }
        }

        return null;
    }

    /// <summary>
    /// Stores the target id (LarvaId or PetId), sets EvolveForLarva or EvolveForPet, and stamps
    /// Modified as the start time that GetRemainEvolutionTime counts from. The target's asset
    /// bundle download starts at once. With no target the status is unchanged, but the change
    /// event, the save and OnStartEvolution still run.
    /// </summary>
    public void StartEvolution()
    {
        var evolution_item = this.GetEvolution();

        if (evolution_item != null && evolution_item.PetState == pet_status.Larva)
        {
            this.PlayerEggOrLarva.LarvaId = evolution_item.Id;
            this.PlayerEggOrLarva.Status = pet_status.EvolveForLarva;
            this.PlayerEggOrLarva.Modified = LSDateTime.JapanNow;
        }
        else if (evolution_item != null && evolution_item.PetState == pet_status.WalkInStreet)
        {
            this.PlayerEggOrLarva.PetId = evolution_item.Id;
            this.PlayerEggOrLarva.Status = pet_status.EvolveForPet;
            this.PlayerEggOrLarva.Modified = LSDateTime.JapanNow;
        }
		
        if (evolution_item != null)
        {
            APISingletonModel<LogActionAPI>.Instance.LogPetEvolution(this.PlayerEggOrLarva.Id, evolution_item.Id);

			// 進化先ペットのアセットバンドルをダウンロード
	        var downloader = new LSPetAssetBundleDownloader();
			downloader.Download(evolution_item);
        }

        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        this.myStreetInfo.GameContext.SaveChanges();
        
		if (this.OnStartEvolution != null)
        {
            this.OnStartEvolution();
        }
	}

    /// <summary>
    /// Runs from LateUpdate when the larva timer ends. It clears all four levels, the experience
    /// and the rise-action time so the new form starts from zero, then sets the waiting state and
    /// stamps Modified. The pet waits there until ExecuteEvolutionLarva, and the event, save and
    /// OnEndEvolution run even when the status matched neither evolving state.
    /// </summary>
    public void EvolutionLarva()
    {
        if (this.PlayerEggOrLarva.Status == pet_status.EvolveForLarva || this.PlayerEggOrLarva.Status == pet_status.EvolveWaitingForLarva)
		{
            this.PlayerEggOrLarva.ParameterLevel1 = 0;
            this.PlayerEggOrLarva.ParameterLevel2 = 0;
            this.PlayerEggOrLarva.ParameterLevel3 = 0;
            this.PlayerEggOrLarva.ParameterLevel4 = 0;
            this.PlayerEggOrLarva.ExperienceValue1 = 0;
            this.PlayerEggOrLarva.ExperienceValue2 = 0;
            this.PlayerEggOrLarva.ExperienceValue3 = 0;
            this.PlayerEggOrLarva.ExperienceValue4 = 0;
            this.PlayerEggOrLarva.LastRiseActionDatetime = null;
			this.PlayerEggOrLarva.Status = pet_status.EvolveWaitingForLarva;
			this.PlayerEggOrLarva.Modified = LSDateTime.JapanNow;
        }
        
        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        this.myStreetInfo.GameContext.SaveChanges();
        
		if (this.OnEndEvolution != null)
        {
            this.OnEndEvolution();
        }
    }

    /// <summary>
    /// Applies the same reset as EvolutionLarva for the adult stage. The pet then waits in
    /// EvolveWaitingForPet until ExecuteEvolutionPet names and places it.
    /// </summary>
    public void EvolutionPet()
    {
		if (this.PlayerEggOrLarva.Status == pet_status.EvolveForPet || this.PlayerEggOrLarva.Status == pet_status.EvolveWaitingForPet)
		{
	        this.PlayerEggOrLarva.ParameterLevel1 = 0;
	        this.PlayerEggOrLarva.ParameterLevel2 = 0;
	        this.PlayerEggOrLarva.ParameterLevel3 = 0;
	        this.PlayerEggOrLarva.ParameterLevel4 = 0;
	        this.PlayerEggOrLarva.ExperienceValue1 = 0;
	        this.PlayerEggOrLarva.ExperienceValue2 = 0;
	        this.PlayerEggOrLarva.ExperienceValue3 = 0;
	        this.PlayerEggOrLarva.ExperienceValue4 = 0;
	        this.PlayerEggOrLarva.LastRiseActionDatetime = null;
			this.PlayerEggOrLarva.Status = pet_status.EvolveWaitingForPet;
			this.PlayerEggOrLarva.Modified = LSDateTime.JapanNow;
		}
        
        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        this.myStreetInfo.GameContext.SaveChanges();
        
        if (this.OnEndEvolution != null)
        {
            this.OnEndEvolution();
        }
    }
    
    /// <summary>
    /// Completes a waiting larva evolution and counts a hatching. Refreshing the cache then
    /// switches EggOrLarvaTableItem to the larva row through LarvaId.
    /// </summary>
    public void ExecuteEvolutionLarva()
    {
        if(this.PlayerEggOrLarva.Status == pet_status.EvolveWaitingForLarva)
        {
	        this.PlayerEggOrLarva.Status = pet_status.Larva;
	        this.PlayerEggOrLarva.Modified = LSDateTime.JapanNow;
        }
        
        this.myStreetInfo.PlayerActivities.Hatcing(1);
        
        this.GetPlayerPetData();
        
        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        this.myStreetInfo.GameContext.SaveChanges();
    }
    
    /// <summary>
    /// Completes the adult evolution: it sets the name, makes the status WalkInStreet or Hotel and
    /// logs the choice. A walking pet gets a scene object through PutPet, the cached egg or larva
    /// is re-read, and one adult evolution is counted before the event and save.
    /// </summary>
    public void ExecuteEvolutionPet(string name, bool isWalk)
    {
		if(this.PlayerEggOrLarva.Status == pet_status.EvolveForPet || this.PlayerEggOrLarva.Status == pet_status.EvolveWaitingForPet)
		{
			this.PlayerEggOrLarva.Name = name;
			if(isWalk){
				this.PlayerEggOrLarva.Status = pet_status.WalkInStreet;
				APISingletonModel<LogActionAPI>.Instance.LogPetWalk(this.PlayerEggOrLarva.Id);
			}
			else {
				this.PlayerEggOrLarva.Status = pet_status.Hotel;
				APISingletonModel<LogActionAPI>.Instance.LogPetHotel(this.PlayerEggOrLarva.Id);
			}

			this.PlayerEggOrLarva.Modified = LSDateTime.JapanNow;
		}
		
		if(isWalk)
		{
			this.PutPet(this.PlayerEggOrLarva);
		}
        
        this.GetPlayerPetData();
        
        this.myStreetInfo.PlayerActivities.AdultEvolution(1);
		
        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        this.myStreetInfo.GameContext.SaveChanges();
    }

    /// <summary>
    /// Creates the pet in the street's pet set with a random personality, refreshes the cache,
    /// raises the change event and starts the first asset bundle download. It returns null and does
    /// nothing else when the set creates no pet.
    /// </summary>
    public PlayerPet CreatePet(PetData petTableItem, PetEvent petEvent)
    {
        var playerPetSet = myStreetInfo.PlayerPets;
        var personality_id = this.DrawPersonalitieLot();
        PlayerPet playerPet = playerPetSet.Create(petTableItem, petEvent, personality_id);
        if (playerPet != null)
        {
            GetPlayerPetData();

            if (OnParameterChanged != null)
            {
                OnParameterChanged();
            }
            
			// 最初のペットアセットバンドルをダウンロード
			var downloader = new LSPetAssetBundleDownloader();
			downloader.Download(playerPet);
            return playerPet;
        }

        return null;
    }
    
    /// <summary>
    /// Moves an owned pet between the street and the hotel. A walking pet gets a scene object
    /// through PutPet, a hotel pet has its object returned to the pool, and the action is logged
    /// before the event and save.
    /// </summary>
    public void ReplaceWalkAndHotel(int playerPetId ,bool isWalk)
    {
		
		PlayerPet playerPet = myStreetInfo.PlayerPets.Get(playerPetId);
		if(playerPet != null)
		{
	        playerPet.Status = isWalk ? pet_status.WalkInStreet : pet_status.Hotel;
		}

        if (isWalk)
        {
            PutPet(playerPet);
            APISingletonModel<LogActionAPI>.Instance.LogPetWalk(playerPet.Id);
        }
        else
        {
            RemovePet(playerPet);
			APISingletonModel<LogActionAPI>.Instance.LogPetHotel(playerPet.Id);
        }

        if (OnParameterChanged != null)
        {
            OnParameterChanged();
        }

        myStreetInfo.GameContext.SaveChanges();
    }
    
    /// <summary>
    /// Eggs still obtainable in the active event: MaxEggMaxCount minus the count from
    /// GetEventRestEggCount, floored at 0, and 0 with no active event. For example, a max of 5 and
    /// a count of 7 gives 0, not -2.
    /// </summary>
    public int GetRestEggsNum()
    {
	    PetEvent _event = GetActiveEvent();
        if (_event != null)
        {
            int eggCount = playerPetsGameInfo.GetEventRestEggCount(_event.Id);
            int maxEggCount = _event.MaxEggMaxCount;
            int restCount = maxEggCount - eggCount;
            if (restCount < 0)
	        {
	            restCount = 0;
	        }
            return restCount;
        }
        return 0;
    }
    
    /// <summary>
    /// Uses the same event egg count against FreeEggMaxCount. A free max of 1 with one egg already
    /// counted gives 0.
    /// </summary>
    public int GetRestFreeEggsNum()
    {
	    PetEvent _event = GetActiveEvent();
        if (_event != null)
        {
            int eggCount = playerPetsGameInfo.GetEventRestEggCount(_event.Id);
            int maxEggCount = _event.FreeEggMaxCount;
            int restCount = maxEggCount - eggCount;
            if (restCount < 0)
	        {
	            restCount = 0;
	        }
            return restCount;
        }
        return 0;
    }

    /// <summary>
    /// Adds experience to one parameter (a negative amount lowers it), then LevelUpToBeChecked
    /// carries the total across level bounds. The clamp in SetExperienceValue applies first, so a
    /// gain at max level or a loss at level 0 is stored as 0. The rise-action time is stamped,
    /// which starts GetActionTime's wait.
    /// </summary>
    public void AddExperience(int paramId, int experience)
    {
		this.SetExperienceValue(paramId, this.GetExperienceValue(paramId) + experience);
		this.LevelUpToBeChecked(paramId);
		
        this.PlayerEggOrLarva.LastRiseActionDatetime = LSDateTime.JapanNow;

        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        myStreetInfo.GameContext.SaveChanges();
    }

    /// <summary>
    /// The level is written before the experience so that SetExperienceValue's clamp sees the new
    /// level: reaching PET_PARAMETER_LEVEL_MAX with leftover experience stores 0. Each call raises
    /// the event and saves, so a multi-level change saves once per level.
    /// </summary>
    public void SetLevel(int paramId, int level, int exp)
    {
		this.SetParameterLevel(paramId, level);
		this.SetExperienceValue(paramId, exp);

        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        myStreetInfo.GameContext.SaveChanges();
    }
	    
    /// <summary>
    /// Besides the stored name, any pet object already shown for this pet id gets the new name.
    /// </summary>
    public void RegistName(PlayerPet playerPet, string name)
    {
        playerPet.Name = name;

        if (OnParameterChanged != null)
        {
            OnParameterChanged();
        }

        //ペットが存在なら、名前を変える
        Pet pet = petList.FirstOrDefault(x => x.PlayerPet != null && x.PlayerPet.Id == playerPet.Id);
        if (pet != null)
        {
            pet.PetName = name;
        }

        myStreetInfo.GameContext.SaveChanges();
    }
    
    
    /// <summary>
    /// Moves one parameter across level bounds one step per recursive call. Each threshold comes
    /// from PetParameterLevels for the pet's status, the level and the parameter. Positive
    /// experience below the max is compared with the next level's threshold: at level 0 with 150
    /// and thresholds of 100 then 200, the parameter reaches level 1 with 50, and 50 &lt; 200 stops
    /// there. Negative experience above level 0 borrows the current level's threshold: level 2 with
    /// -20 and a threshold of 200 becomes level 1 with 180.
    /// </summary>
    public void LevelUpToBeChecked(int paramId)
    {
		var playerPetStatus = this.PlayerEggOrLarva.Status;
		var playerPetLevel = this.GetParameterLevel(paramId);
		var playerPetExp = this.GetExperienceValue(paramId);
		
		// 次レベルにしきい値を超えたかを計算
		// レベルアップ判定
        if(playerPetExp > 0 && playerPetLevel < PET_PARAMETER_LEVEL_MAX)
		{
	        playerPetLevel++;

            PetParameterLevel curLevel = myStreetInfo.PetParameterLevels.GetPetParameterLevel(playerPetStatus, playerPetLevel, paramId);
            int threshold = curLevel.ExperienceValue;
	        if(playerPetExp >= threshold)
	        {
                SetLevel(paramId, playerPetLevel, playerPetExp - threshold);
		        LevelUpToBeChecked(paramId);
	        }
        }
        else if(playerPetExp < 0)
        {
			if(playerPetLevel > 0)
			{
                PetParameterLevel curLevel = myStreetInfo.PetParameterLevels.GetPetParameterLevel(playerPetStatus, playerPetLevel, paramId);
                int threshold = curLevel.ExperienceValue;

			if (playerPetExp < 0)
			{
				playerPetLevel--;
				playerPetExp += threshold;

                SetLevel(paramId, playerPetLevel, playerPetExp);

                // Reaching level 0 with experience still negative ends the descent with 0
                // experience. Above level 0 the check runs again in case the total is still out of
                // range.
                if(playerPetLevel <= 0)
                {
                    if(playerPetExp < 0)
                    {
                        SetExperienceValue(paramId, 0);
                    }
                }
                else
                {
                    LevelUpToBeChecked(paramId);
                }
            }
        }
			else
			{
			// At level 0 there is no lower level to borrow from, so negative experience is reset
			// to 0.
			if(playerPetExp < 0)
			{
				SetExperienceValue(paramId, 0);
			}
		}
    }
    }
    
    
    /// <summary>
    /// Total evolution duration in seconds, read from the target row of the running evolution
    /// (LarvaId while EvolveForLarva, PetId while EvolveForPet). It is 0 in every other state,
    /// including the waiting states.
    /// </summary>
    public int GetEvolutionTime()
    {
		int evoTime = 0;
        
        if(this.PlayerEggOrLarva != null && this.PlayerEggOrLarva.Status == pet_status.EvolveForLarva)
        {
	        PetData data = this.GetPetTableItem(this.PlayerEggOrLarva.LarvaId.Value);
	        evoTime = data.UntilEvolutionSeconds;
        }
        else if(this.PlayerEggOrLarva != null && this.PlayerEggOrLarva.Status == pet_status.EvolveForPet)
        {
	        PetData data = this.GetPetTableItem(this.PlayerEggOrLarva.PetId.Value);
	        evoTime = data.UntilEvolutionSeconds;
        }

        return evoTime;
    }
    
    
    /// <summary>
    /// Seconds left: Modified plus the duration minus the current JapanNow time, floored at 0. A
    /// 3600-second duration started at 10:00 gives 2400 at 10:20. Other states also give 0, so 0
    /// means finished only while an EvolveFor status is set.
    /// </summary>
    public int GetRemainEvolutionTime()
    {
    	int msec = this.GetEvolutionTime();
		
        if(msec == 0)
		{
			return 0;
		}        
		
		DateTime myTime = PlayerEggOrLarva.Modified.Value;
		DateTime untilTime = myTime + new TimeSpan( 0, 0, msec );
		
        TimeSpan delta = new TimeSpan( untilTime.Ticks - LSDateTime.JapanNow.Ticks );
		int remainSecond = (int)delta.TotalSeconds;
		
		if(remainSecond < 0)
		{
			remainSecond = 0;
		}

		return remainSecond;

    }
    
    /// <summary>
    /// Seconds until the next rise action is allowed: LastRiseActionDatetime plus
    /// RiseActionWaitSeconds minus now, floored at 0. It is 0 when there is no pet, no recorded
    /// action or no settings, so clearing the action time makes the action available.
    /// </summary>
    public int GetActionTime()
    {
		int actionWaitTime = 0;
		if(this.PlayerEggOrLarva == null)
		{
			return actionWaitTime;
		}
	    
	    DateTime? actionTime = this.PlayerEggOrLarva.LastRiseActionDatetime;
	    if(!actionTime.HasValue)
	    {
		    return actionWaitTime;
	    }
	    
	    PetSettings petSettings = LSGameManager.GameContext.PetSettings;
	    if(petSettings == null)
	    {
		    return actionWaitTime;
	    }
		
		DateTime untilTime = actionTime.Value + new TimeSpan( 0, 0, (int)petSettings.RiseActionWaitSeconds );
		
        TimeSpan delta = new TimeSpan( untilTime.Ticks - LSDateTime.JapanNow.Ticks );
		int remainSecond = (int)delta.TotalSeconds;
		
		if(remainSecond < 0)
		{
			remainSecond = 0;
		}

		actionWaitTime = remainSecond;
		
		return actionWaitTime;
		
    }
    
    /// <summary>
    /// Seconds of rest left after the last pet return: LastPetReturnedDatetime plus RestSeconds
    /// minus now, floored at 0. It is 0 without a return time or settings.
    /// </summary>
    public int GetGoOutTime()
    {
	    int restTime = 0;
	
	    var lastPetReturnTime = myStreetInfo.Player.LastPetReturnedDatetime;
	    if(!lastPetReturnTime.HasValue)
	    {
		    return restTime;
	    }
	    
	    PetSettings petSettings = LSGameManager.GameContext.PetSettings;
	    if(petSettings == null)
	    {
		    return restTime;
	    }
		
		DateTime untilTime = lastPetReturnTime.Value + new TimeSpan( 0, 0, (int)petSettings.RestSeconds );
		
        TimeSpan delta = new TimeSpan( untilTime.Ticks - LSDateTime.JapanNow.Ticks );
		int remainSecond = (int)delta.TotalSeconds;

		if(remainSecond < 0)
		{
			remainSecond = 0;
		}

		restTime = remainSecond;
		
		return restTime;
    }
    
    /// <summary>
    /// Seconds since Modified, which marks the start of the current evolution or wait; 0 without a
    /// pet or timestamp. The result is not floored, so a Modified later than now gives a negative
    /// value.
    /// </summary>
    public int GetElapsedEvolutionTime()
    {
		int msec = 0;
        if(this.PlayerEggOrLarva != null)
        {
			if(this.PlayerEggOrLarva.Modified.HasValue)
			{
				DateTime myTime = PlayerEggOrLarva.Modified.Value;
				TimeSpan delta = new TimeSpan( LSDateTime.JapanNow.Ticks - myTime.Ticks );
				msec = (int)delta.TotalSeconds;
			}
        }
        return msec;
    }
    
    /// <summary>
    /// Marbles needed to skip the action wait, one per MarbleShortenRiseActionSeconds, rounded up.
    /// With 125 seconds left and 60 seconds per marble, ceil(2.08) gives 3. The result is 0 when
    /// either value is not positive.
    /// </summary>
    public int GetShortenActionTimeMarbleNum()
    {
    	int restMarbleNum = 0;
	    PetSettings petSettings = LSGameManager.GameContext.PetSettings;
	    if(petSettings != null)
	    {
		    int actionMarbleNum = (int)petSettings.MarbleShortenRiseActionSeconds;
		    int actionWaitTime = this.GetActionTime();
		    if(actionMarbleNum > 0 && actionWaitTime > 0)
		    {
			    restMarbleNum = Mathf.CeilToInt((float)actionWaitTime / (float)actionMarbleNum);
		    }
	    }
	    return restMarbleNum;
	}
	
    /// <summary>
    /// Works the same way, using the remaining evolution time and MarbleShortenEvolutionSeconds.
    /// </summary>
    public int GetShortenEvolveTimeMarbleNum()
    {
    	int restMarbleNum = 0;
	    PetSettings petSettings = LSGameManager.GameContext.PetSettings;
	    if(petSettings != null)
	    {
		    int actionMarbleNum = (int)petSettings.MarbleShortenEvolutionSeconds;
		    int actionWaitTime = this.GetRemainEvolutionTime();
		    if(actionMarbleNum > 0 && actionWaitTime > 0)
		    {
			    restMarbleNum = Mathf.CeilToInt((float)actionWaitTime / (float)actionMarbleNum);
		    }
	    }
	    return restMarbleNum;
	}
	
    /// <summary>
    /// Works the same way, using the remaining rest time and MarbleShortenRestSeconds.
    /// </summary>
    public int GetShortenGoOutTimeMarbleNum()
    {
    	int restMarbleNum = 0;
	    PetSettings petSettings = LSGameManager.GameContext.PetSettings;
	    if(petSettings != null)
	    {
		    int actionMarbleNum = (int)petSettings.MarbleShortenRestSeconds;
		    int actionWaitTime = this.GetGoOutTime();
		    if(actionMarbleNum > 0 && actionWaitTime > 0)
		    {
			    restMarbleNum = Mathf.CeilToInt((float)actionWaitTime / (float)actionMarbleNum);
		    }
	    }
	    return restMarbleNum;
	}
	
	/// <summary>
	/// Clearing the last action time makes GetActionTime return 0. This method takes no marbles
	/// itself.
	/// </summary>
	public void ShortenActionTime()
	{
        this.PlayerEggOrLarva.LastRiseActionDatetime = null;

        if (this.OnParameterChanged != null)
        {
            this.OnParameterChanged();
        }

        myStreetInfo.GameContext.SaveChanges();
	}
    
	#endregion
    
    /// <summary>
    /// These name lookups return null for an unknown id. Own-pet actions come from the game
    /// context; the other tables come from the street context.
    /// </summary>
    public string GetActionName(int actionId)
    {
        PetAction action = LSGameManager.GameContext.PetActions.Get(actionId);
        if (action != null)
        {
	        return action.Name;
        }
        return null;
    }
    
    public string GetOtherPetActionName(int actionId)
    {
	    PetOtherAction action = myStreetInfo.PetOtherActions.Get(actionId);
        if (action != null)
        {
	        return action.Name;
        }
        return null;
    }
	
    public string GetParameterName(int parameterId)
    {
        PetParameter parameter = myStreetInfo.PetParameters.Get(parameterId);
        if (parameter != null)
        {
	        return parameter.Name;
        }
        return null;
    }
	
	public string GetFavoriteName(int favoriteId)
	{
		var item = myStreetInfo.PetFavorites.Get(favoriteId);
		return item != null ? item.Name : null;
	}
	
    /// <summary>
    /// Maps parameter ids 1 to 4 onto the four level fields; any other id, or no cached pet, reads
    /// as 0.
    /// </summary>
    public int GetParameterLevel(int paramId)
    {
        if(this.PlayerEggOrLarva == null)
		{
			return 0;
		}
		
        var _result = paramId;
        switch (_result)
        {
            case 1:
                return this.PlayerEggOrLarva.ParameterLevel1;
            case 2:
                return this.PlayerEggOrLarva.ParameterLevel2;
            case 3:
                return this.PlayerEggOrLarva.ParameterLevel3;
            case 4:
                return this.PlayerEggOrLarva.ParameterLevel4;
            default:
                break;
        }
		return 0;
    }

    /// <summary>
    /// Writes to ids outside 1 to 4 are ignored. Unlike the getter, this has no null check, so
    /// PlayerEggOrLarva must be set.
    /// </summary>
    public void SetParameterLevel(int paramId, int value)
    {
        var _result = paramId;
        switch (_result)
        {
            case 1:
                this.PlayerEggOrLarva.ParameterLevel1 = value;
                break;
            case 2:
                this.PlayerEggOrLarva.ParameterLevel2 = value;
                break;
            case 3:
                this.PlayerEggOrLarva.ParameterLevel3 = value;
                break;
            case 4:
                this.PlayerEggOrLarva.ParameterLevel4 = value;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ids outside 1 to 4 read as 0, and PlayerEggOrLarva must be set.
    /// </summary>
    public int GetExperienceValue(int paramId)
    {
        var _result = paramId;
        switch (_result)
        {
            case 1:
                return this.PlayerEggOrLarva.ExperienceValue1;
            case 2:
                return this.PlayerEggOrLarva.ExperienceValue2;
            case 3:
                return this.PlayerEggOrLarva.ExperienceValue3;
            case 4:
                return this.PlayerEggOrLarva.ExperienceValue4;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// Applies one clamp before storing: a positive value at PET_PARAMETER_LEVEL_MAX or above
    /// becomes 0, and so does a negative value at level 0 or below. Level 3 with 50 is stored as 0,
    /// while level 1 with -10 stays -10 for LevelUpToBeChecked to resolve.
    /// </summary>
    public void SetExperienceValue(int paramId, int value)
    {
        if ((value > 0 && this.GetParameterLevel(paramId) >= PET_PARAMETER_LEVEL_MAX) || (value < 0 && this.GetParameterLevel(paramId) <= 0))
        {
            value = 0;
        }

        var _result = paramId;
        switch (_result)
        {
            case 1:
                this.PlayerEggOrLarva.ExperienceValue1 = value;
                break;
            case 2:
                this.PlayerEggOrLarva.ExperienceValue2 = value;
                break;
            case 3:
                this.PlayerEggOrLarva.ExperienceValue3 = value;
                break;
            case 4:
                this.PlayerEggOrLarva.ExperienceValue4 = value;
                break;
            default:
                break;
        }
    }

	#region WalkState
	/// <summary>
	/// ペットローカル通知設定
	/// </summary>
	/// <param name="visit">Visit.</param>
	private void SetLocalNotification(PlayerPetVisit visit)
	{
		// The notification is keyed by the visit id and fires after the visit's
		// GetNotificationSeconds delay. Its last argument is the negation of the flag returned
		// with the message.
		bool useOnlyVoice;
		string message = visit.GetNotificationMessage(out useOnlyVoice);

		// おでかけ通知を登録
		SE9Singleton<LSLocalNotificationManager>.Instance
			.RegisterNotificationAndUpdateNotificationOnPlaying(
				NotifyType.Pet,
				visit.Id,
				message,
				visit.GetNotificationSeconds,
				!useOnlyVoice
			);
	}

	/// <summary>
	/// Sends the going-out request for one pet to the target player through
	/// PetGoingOutRequestHelper. On success it removes the pet's object, marks the pet as gone out,
	/// starts the return check and notification, shows the notice, counts the activity and rebuilds
	/// notices and pets. A PetGoingOutError shows a restart or cancel dialog, and any other error
	/// is reported as unexpected.
	/// </summary>
	public void GoOutPet(int playerPetId, int targetPlayerId)
	{
		var playerPet = myStreetInfo.PlayerPets.Get(playerPetId);
		var helper = new PetGoingOutRequestHelper(myStreetInfo.Player, playerPet, targetPlayerId);

		helper.Request()
			.Then(() =>
			{
				Debug.Log("Succeeded to request pet to go out.");

				RemovePet(playerPet);
				var visit = myStreetInfo.PlayerPetVisits.GetOwnedByContextStreet();

				// おでかけ完了
				petHasGoneOut = true;
				// Starts the ComeBackPet chain that waits out the visit; with the default wait of
				// 0 the first check runs right after the coroutine starts.
				ComeBackPet(visit);
				
				// おでかけ通知を登録
				SetLocalNotification(visit);
				
				// おでかけしたよ表示
				NotifyPetHasVisited(visit);
				
				myStreetInfo.PlayerActivities.PetHasGoneOut(1);
				this.CreateNoticeData();
				this.PutPets();
			})
			.Catch<PetGoingOutError>(error =>
			{
				var loc = Localization.instance;
				var window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
				
				// When the visit state is unknown, closing the dialog resets the game; otherwise
				// the dialog reports the going out as cancelled.
				if (error.IsVisitStateUnknown)
				{
					window.SetTitle(loc.Get(ODEKAKE_ERROR_RESTART_GAME_TITLE_KEY));
					window.SetMessage(loc.Get(ODEKAKE_ERROR_RESTART_GAME_MESSAGE_KEY));
					window.OnClose += () =>
					{
						if (this.gameManager != null)
						{
							LSGameManager.Instance.ResetGame();
						}
					};
				}
				else
				{
					window.SetTitle(loc.Get(ODEKAKE_ERROR_CANCEL_TITLE_KEY));
					window.SetMessage(loc.Get(ODEKAKE_ERROR_CANCEL_MESSAGE_KEY));
				}

				window.SetDialogType(ConfirmDialogType.HelpInfomation);
				window.SetError(error.ToString(), LSShowDialog.GetStackTrace());
				window.Show(false);
			})
			.Catch(unknownTypeError =>
			{
				// Non-Exception errors are wrapped, so the error report always receives an
				// Exception.
				var exception = unknownTypeError is Exception
					? (Exception)unknownTypeError
					: new Exception(unknownTypeError.ToString());
				
				LSErrorReport.OnUnexpectedException(exception, LSErrorReportType.UnexpectedException);
				const string titleKey = "Error_UnknownTitle";
				const string contentKey = "Error_UnknownMessage";
				var options = new LSShowDialog.DialogOptions
				{
					UseHelpButton = true,
					UseOverlapLayer = true,
					Error = exception.ToString(),
				};
				
				LSShowDialog.ShowErrorDialogFromLocalizeKey(titleKey, contentKey, options);
			});
	}

    /// <summary>
    /// Resumes the return check for the own visit after a scene switch. It does nothing unless the
    /// pet is out and a player scene is active.
    /// </summary>
    public void ComeBackPet()
	{
		if(!this.petHasGoneOut)
		{
			Debug.Log("外出中ではありません。");
			return;
		}

		if (!LSGameManager.IsPlayerScene)
		{
			return;
		}

        PlayerPetVisit visit = myStreetInfo.PlayerPetVisits.GetOwnedByContextStreet();
		Debug.Log("go_out_pet: " + visit);
		if(visit != null)
		{
			ComeBackPet(visit);
		}
	}

    /// <summary>
    /// Schedules one return check after waitTime seconds. The coroutine runs on this manager, so
    /// StopAllCoroutines in OnApplicationPause cancels it.
    /// </summary>
    public void ComeBackPet(PlayerPetVisit petVisit, float waitTime = 0.0f)
    {
        StartCoroutine(_ComeBackPet(petVisit, waitTime));
    }

    /// <summary>
    /// Decides after the wait what the visit needs next; each branch either ends the chain or
    /// schedules another check. A lost pet waits until LostEndDatetime, unless its lost return is
    /// due or no end time is known, in which case it goes home. A pet that is not lost waits until
    /// EndDatetime; once its return is due it goes home, unless IsLost is set and the lost return
    /// is not yet due, in which case the lost step starts.
    /// </summary>
    IEnumerator _ComeBackPet(PlayerPetVisit petVisit, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Debug.Log("[_ComeBackPet]already lost? => " + petVisit.AlreadyLost);
		if (petVisit.AlreadyLost)
		{
		    if (!petVisit.ToLostReturnHome && petVisit.LostEndDatetime != null)
		    {
		        ComeBackPet(petVisit, (float)petVisit.RemainTime(petVisit.LostEndDatetime.Value).TotalSeconds);
		    }
		    else
		    {
		        GoHomePet(petVisit);
		    }
        }
        else
        {
            Debug.Log("[_ComeBackPet]to return home? => " + petVisit.ToReturnHome);
            if (petVisit.ToReturnHome)
            {
                if (petVisit.IsLost && !petVisit.ToLostReturnHome)
                {
					var friendFilterType = LSFriendManager.FriendFilterType.OnlyGamePlayers;
					SE9Singleton<LSFriendManager>.Instance
						.LoadAllFromCacheOrServer(false, friendFilterType)
						.Callback((succeeded, friendDataList, error) =>
						{
							// Only a successful friend load continues; otherwise no further check
							// is scheduled from here until the next ComeBackPet call.
							if (succeeded)
							{
								CallLostPetAPI(petVisit, friendDataList);
							}
						});
                }
                else
                {
					GoHomePet(petVisit);
				}
            }
            else
            {
                ComeBackPet(petVisit, (float)petVisit.RemainTime(petVisit.EndDatetime).TotalSeconds);
            }
        }
    }
    
	void CallLostPetAPI(PlayerPetVisit petVisit, IEnumerable<LSFriend> friendDataList)
	{
 		// A random friend from the loaded list becomes the lost-pet target.
 		var target = SE9Utility.PickRandom(friendDataList);
 		
 		// With no friend, or a friend flagged IsNonpu, the step is tried again after
 		// LOST_CONNECT_RETRY_TIME.
 		if (target == null || target.IsNonpu)
 		{
 			ComeBackPet(petVisit, LOST_CONNECT_RETRY_TIME);
 			return;
 		}
 		
 		APISingletonModel<LostPetAPI>.Instance.Call(petVisit, target, result => 
 		{
 			// 迷子APIが成功、かつAPI実行の後にまだ外出中の場合のみペットの帰ってくる時間を再設定
 			if (result && petHasGoneOut)
 			{
	 			// The visit is read again after the API call, and its LostEndDatetime sets the
	 			// next wait. The notification is registered again for the new time.
	 			var myVisit = myStreetInfo.PlayerPetVisits.GetOwnedByContextStreet();
	 			if(myVisit != null && myVisit.LostEndDatetime != null)	
	 			{
		 			Debug.Log("自分のプシケが迷子になったよ");
		 			ComeBackPet(myVisit, (float)myVisit.RemainTime(myVisit.LostEndDatetime.Value).TotalSeconds);
		 			
					// おでかけ通知を登録
					SetLocalNotification(myVisit);
					
					CreateNoticeData();
					PutPets();
	 			}
	 			else
	 			{
		 			Debug.LogWarning("LostEndDatetime null");
	 			}
 			}
 			else
 			{
	 			ComeBackPet(petVisit, LOST_CONNECT_RETRY_TIME);
 				return;
 			}
 		});
	}
	
    /// <summary>
    /// Only the own pet's visit is handled. Notices and the street's own pets are rebuilt so the
    /// returned pet can appear again.
    /// </summary>
    void GoHomePet(PlayerPetVisit petVisit)
    {
        if (petVisit == null || !petVisit.IsMyPetVisit)
        {
            return;
        }

		var playerPet = myStreetInfo.PlayerPets.Get(petVisit.PlayerPetId);
        CreateNoticeData();
		PutWarkInStreetPets();
    }
    
	#endregion
    
	/// <summary>
	/// Rebuilds the notice list from all visits, latest home time first. It keeps only models whose
	/// IsDisplayConditions holds and skips any model the list already contains by the model's
	/// equality.
	/// </summary>
	public void CreateNoticeData()
	{
	    PetNoticeModels.Clear();
	    
		var visits = myStreetInfo.PlayerPetVisits
			.OrderByDescending(visit => visit.GetHomeTime);

		foreach (var visit in visits)
		{
			var petData = visit.MasterPet;
            var model = new PetNoticeModel(visit, petData);
			if (model.IsDisplayConditions() && !PetNoticeModels.Contains(model))
			{
				PetNoticeModels.Add(model);
			}
		}
	}
    /// <summary>
    /// Returns every shown pet to the pool. The list is cleared after the loop, because it cannot
    /// change during foreach.
    /// </summary>
    public void ClearPets()
    {
        foreach(Pet obj in petList)
        {
            SavePoolObject(obj);
        }
        petList.Clear();
    }

    /// <summary>
    /// Matches by PlayerPet id, so visitor objects without a PlayerPet are never removed here.
    /// </summary>
    public void RemovePet(PlayerPet playerPet)
    {
        Pet pet = petList.FirstOrDefault(x => x.PlayerPet != null && x.PlayerPet.Id == playerPet.Id);
        if (pet != null)
        {
            SavePoolObject(pet);
            petList.Remove(pet);
        }
    }
    
    /// <summary>
    /// Returns every pet with IsOwner to the pool and leaves visitors in place. The index steps
    /// back after RemoveAt so the element moved into slot i is checked: for [A owned, B], removing
    /// A makes i -1, and the loop then reaches B at 0.
    /// </summary>
    public void RemoveWalkInStreetPet()
    {
        for(int i = 0; i < petList.Count; ++i)
        {
		    Pet pet = petList[i];
            if (pet.IsOwner)
            {
                SavePoolObject(pet);
                petList.RemoveAt(i);
                --i;
            }
        }
    }
	
    /// <summary>
    /// Rebuilds all pet objects. Outside the Loft scene the list is simply left empty. In Loft each
    /// visiting pet is placed at the pet house X, skipping visits whose home time is over or that
    /// lack MasterPet, and then the walking own pets and notices are refreshed.
    /// </summary>
    public void PutPets()
    {
        ClearPets();

        if(LSGameManager.CurrentScene != scenes_id.Loft)
		{
			return;
        }
		
		var petHouseXLocalPosition = GetPetHouseLocalPositionX();
        var visits = GetVisitedPets();

        foreach (var visit in visits)
        {
        	if (visit.GetHomeTimeIsOver || visit.MasterPet == null)
			{
				continue;
        	}
        
            Pet petGo = GetPoolObject();
            petGo.SetPetData(visit);
			petGo.transform.SetTransformLocalPositionX(petHouseXLocalPosition);
			
            petList.Add(petGo);
        }

        PutWarkInStreetPets();
		CreateNoticeData();
    }

    /// <summary>
    /// Replaces only the own pets: owned objects go back to the pool. Then, in the Loft scene, each
    /// WalkInStreet pet of the active street is placed at the pet house X, unless IsGoOut is set or
    /// it has no current form data.
    /// </summary>
    public void PutWarkInStreetPets()
    {
        RemoveWalkInStreetPet();
		
		if(LSGameManager.CurrentScene != scenes_id.Loft)
		{
			return;
		}
		
        var streetContext = LSGameManager.GameContext.ActiveStreet;
        var playerPetsForWalkInStreet = streetContext.PlayerPets.GetWalkInStreetPets().ToList();

		var petHouseXLocalPosition = GetPetHouseLocalPositionX();

        if (playerPetsForWalkInStreet != null && playerPetsForWalkInStreet.Any())
        {
            foreach (var playerPet in playerPetsForWalkInStreet)
            {
                // デフォルト（移動ポイントなし、おうち直下）であれば、おんぶ状態ではない
                if (playerPet.IsGoOut == false && playerPet.CurrentFormMasterData != null)
                {
                    Pet petGo = GetPoolObject();
					petGo.SetPetData(playerPet);
			        petGo.transform.SetTransformLocalPositionX(petHouseXLocalPosition);
			
                    petList.Add(petGo);
                }
            }
        }
    }

    /// <summary>
    /// Removes any existing object for the same pet id first, so the pet never appears twice. The
    /// new object is shown only if EnablePet allows it.
    /// </summary>
    public void PutPet(PlayerPet pet)
    {
        if (pet != null)
        {
var petHouseXLocalPosition = GetPetHouseLocalPositionX();

            RemovePet(pet);
            Pet petGo = GetPoolObject();
            petGo.SetPetData(pet);
			petGo.transform.SetTransformLocalPositionX(petHouseXLocalPosition);

            petList.Add(petGo);

            petGo.gameObject.SetActive(petGo.EnablePet);
        }
    }
    
    /// <summary>
    /// Uses the scene's PetHouseBuildingController position. The comparison with false uses Unity's
    /// object truth test, so a missing or destroyed controller gives 0.
    /// </summary>
    public float GetPetHouseLocalPositionX()
    {
        var petHouseController = FindObjectOfType(typeof(PetHouseBuildingController)) as PetHouseBuildingController;
        
        if (petHouseController == false)
		{
			return 0.0f;
		}
		
		return petHouseController.gameObject.transform.localPosition.x;
    }

	public IEnumerable<PlayerPetVisit> GetVisitedPets()
	{
		var streetContext = LSGameManager.GameContext.ActiveStreet;
		return streetContext.PlayerPetVisits.GetVisitedPets();
	}

	/// <summary>
	/// Returns only pets whose PlayerPet status is WalkInStreet, which excludes visitor objects
	/// without a PlayerPet.
	/// </summary>
	public IEnumerable<Pet> GetWalkInStreetPets()
	{
		return petList.Where((p) => (p.PlayerPet != null && p.PlayerPet.Status == pet_status.WalkInStreet));
	}
	
	public Pet GetPlayerPet(int playerPetId)
	{
		return petList.Where((p) => (p.PlayerPet != null && p.PlayerPet.Id == playerPetId)).FirstOrDefault();
	}

	public Pet GetVisitPet(int playerPetVisitId)
	{
		return petList.Where((p) => (p.PlayerPetVisit != null && p.PlayerPetVisit.Id == playerPetVisitId)).FirstOrDefault();
	}

	/// <summary>
	/// Cycles through petList. The index is advanced before reading and wraps to 0 at the count, so
	/// with three pets and an index of 0 the calls return the second, the third and then the first
	/// pet.
	/// </summary>
	public Pet GetFocusPet()
	{
		if(petList.Any())
		{
			petFocusCount++;
			if(petFocusCount >= petList.Count())
			{
				petFocusCount = 0;
			}
				return petList[petFocusCount];
		}
		
		return null;
	}

    #region EggGetProcess

    private const string FREE_EGG_GET_TITLE_KEY = "Pet_FreeEggGet_Title";
    private const string FREE_EGG_GET_MESSAGE_KEY = "Pet_FreeEggGet_Message";
	/// <summary>
	/// Asks for confirmation when a free egg is left; on OK the egg is drawn and the completion
	/// dialog shown. The remaining count is checked only before the dialog opens.
	/// </summary>
	public void StartFreeEggGetProcess()
	{
	    if (GetRestFreeEggsNum() <= 0)
	    {
            Debug.LogWarning("There are no more free eggs.");
	        return;
	    }

        var window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        window.SetDialogType(ConfirmDialogType.Normal);
        var loc = Localization.instance;
        window.SetTitle(loc.Get(FREE_EGG_GET_TITLE_KEY));
        window.SetMessage(loc.Get(FREE_EGG_GET_MESSAGE_KEY));
		window.OnOkClick += (_) =>
		{
		    DrawEggLot();
            OnEggGotten();
		};
        window.Show(false);
	}
	
	
    private const string CHARGED_EGG_BUY_TITLE_KEY = "Pet_ChargedEggBuy_Title";
    private const string CHARGED_EGG_BUY_MESSAGE_KEY = "Pet_ChargedEggBuy_Message";
	/// <summary>
	/// Sells an egg for the event's marble price through LSMarbleConsumptionWizard, and a sound
	/// plays once marbles are consumed. GetActiveEvent is not null here, because GetRestEggsNum
	/// returns 0 without an active event.
	/// </summary>
	public void StartChargedEggBuyProcess()
	{
	    if (GetRestEggsNum() <= 0)
	    {
            Debug.LogWarning("There are no more eggs.");
	        return;
	    }

	    var petEvent = GetActiveEvent();
	    int price = petEvent.EggMarblePrice;
	    var loc = Localization.instance;
	    var gameContext = LSGameManager.GameContext;
	    var marbleWizard = new LSMarbleConsumptionWizard(
	        loc.Get(CHARGED_EGG_BUY_TITLE_KEY),
	        string.Format(loc.Get(CHARGED_EGG_BUY_MESSAGE_KEY), "[MARBLE]", price),
	        new LSMarblePetBuyEggAction(gameContext, price));
	    marbleWizard.OnMarbleConsumed += _ =>
	    {
	        PetUtility.PlaySE(PetSoundEffectTag.GetEgg);
	    };
	    marbleWizard.Start();
	}

    private const string EGG_GET_COMPLETED_TITLE = "Pet_EggGetCompleted_Title";
    private const string EGG_GET_COMPLETED_MESSAGE = "Pet_EggGetCompleted_Message";
    /// <summary>
    /// Shows the egg-received dialog with its sound only while the game state is Playing.
    /// </summary>
    public void OnEggGotten()
    {
		if(LSGameManager.GameState != LSGameState.Playing)
		{
			return;
		}
	
		PetUtility.PlaySE(PetSoundEffectTag.GetEgg);
        var dialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        dialog.SetDialogType(ConfirmDialogType.Simple);
        var loc = Localization.instance;
        dialog.SetTitle(loc.Get(EGG_GET_COMPLETED_TITLE));
        dialog.SetMessage(loc.Get(EGG_GET_COMPLETED_MESSAGE));
        dialog.Show(false);
    }

    #endregion EggGetProcess
    
	#region PlayerPetVisit

	/// <summary>
	/// Recomputes petHasGoneOut from the active street's visit set.
	/// </summary>
	void UpdateGoneOutStatus()
	{
		var streetContext = LSGameManager.GameContext.ActiveStreet;
		var visits = streetContext.PlayerPetVisits;
		petHasGoneOut = visits.HasStreetPetGoneOut();
	}

	/// <summary>
	/// The gone-out flag is refreshed before ComeBackPet reads it.
	/// </summary>
	void OnSceneSwitched()
	{
		UpdateGoneOutStatus();

		if (LSGameManager.IsPlayerScene)
		{
			ComeBackPet();
		}
	}

	/// <summary>
	/// Merges the received visits and reports whether the own pet has just gone out. The result is
	/// true only when, before the merge, no own visit was still before its home time and, after it,
	/// one is. An already active visit gives false, and nothing is merged if the visit set is not
	/// loaded.
	/// </summary>
	void UpdatePlayerPetVisits(IEnumerable<PlayerPetVisit> newPlayerPetVisits, out bool myPetHasGoneOut)
	{
		PlayerPetVisitSet visits = myStreetInfo.PlayerPetVisits;
		if (visits == null)
		{
			Debug.LogWarning("Playe Pet Visits not yet loaded.");
			myPetHasGoneOut = false;
			return;
		}

		var oldVisit = visits.GetOwnedByContextStreet();
		bool belongsAndNotComeback = oldVisit != null && !oldVisit.GetHomeTimeIsOver;

		visits.UpdateByReceivedEntities(newPlayerPetVisits);

		var newVisit = visits.GetOwnedByContextStreet();
		bool isBelongsAndNotComeback = newVisit != null && !newVisit.GetHomeTimeIsOver;

		if (!belongsAndNotComeback && (isBelongsAndNotComeback != false))
		{
			Debug.Log("[PetManager#UpdatePlayerPetVisits]my pet has gone out");
			myPetHasGoneOut = true;
		}
		else
		{
			myPetHasGoneOut = false;
		}
	}

	/// <summary>
	/// Starts the outgoing message coroutine and shows the going-out dialog with the pet's name and
	/// the friend's cached name. The friend's name falls back to the unknown-player text.
	/// </summary>
	void NotifyPetHasVisited(PlayerPetVisit visit)
	{
		var playerPet = myStreetInfo.PlayerPets.Get(visit.PlayerPetId);
		if (playerPet == null)
		{
			Debug.LogWarning("Player Pet of specified visit not found.");
			return;
		}
		
		StartCoroutine(SendGoOutLineMessage(playerPet, visit.VisitDestinationPlayerId));
		
		var loc = Localization.instance;
		var friendManager = SE9Singleton<LSFriendManager>.Instance;
		string targetFriendName = friendManager.GetFriendNameFromCacheByPlayerId(visit.VisitDestinationPlayerId, loc.Get("Common_UnknownPlayer"));
		var window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		window.SetTitle(loc.Get(ODEKAKE_SUCCESS_TITLE_KEY));
		window.SetMessage(string.Format(loc.Get(ODEKAKE_SUCCESS_MESSAGE_KEY), playerPet.Name, targetFriendName));
		window.SetDialogType(ConfirmDialogType.Simple);
		window.Show(false);
	}
	
	#region GoOutMessage
	
	/// <summary>
	/// Waits for the own profile to load, then sends the app-link message to the friend found in
	/// the friend cache. The title is built from the player's nickname and the pet name is the
	/// text. Nothing is sent without a cached friend list or a profile.
	/// </summary>
	private System.Collections.IEnumerator SendGoOutLineMessage(PlayerPet playerPet, int friendPlayerId)
	{
		var loc = Localization.instance;
		
		yield return StartCoroutine(LSMyProfileController.Instance.Load(false));
		
		var friendManager = LSFriendManager.Instance;
		if(friendManager.Cached)
		{
			var receiver = friendManager.FindByPlayerIdFromCache(friendPlayerId, false);
			
			var me = LSMyProfileController.Instance.MyProfile;
			if(me != null)
			{
				string title = string.Format(loc.Get("LINE_GoOutPet"), me.GetNickname());
				
				LSHSPUtil.SendAppLinkLineMessage(receiver, title, playerPet.Name);
			}
		}
		else
		{
			Debug.LogWarning("Friend data not yet loaded, so cannot send line message.");
		}
	}
	
	#endregion GoOutMessage

	/// <summary>
	/// Shows the notice deferred by Initialize only if the own visit is still before its home time.
	/// The flag is cleared either way, so later pushes show nothing.
	/// </summary>
	void OnPlayButtonPushed()
	{
		if (shouldNotifyPetHasVisited)
		{
			StreetContext streetContext = myStreetInfo;
			PlayerPetVisit visit = streetContext.PlayerPetVisits.GetOwnedByContextStreet();
			if (visit != null && !visit.GetHomeTimeIsOver)
			{
				NotifyPetHasVisited(visit);
			}
			shouldNotifyPetHasVisited = false;
		}
	}

    /// <summary>
    /// Pausing stops every coroutine here, which drops any pending ComeBackPet wait. On resume
    /// while the pet is out, the notification is registered again and a new return check starts at
    /// once.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
		if (pauseStatus)
		{
			StopAllCoroutines();
		}
		else if (petHasGoneOut)
		{
			// おでかけ完了状態なのにローカル通知がセットされていない状態（外部通知経由起動など）の場合は、
			// ローカル通知を登録して"ComeBackPet()"を呼び出す
			PlayerPetVisit visit = myStreetInfo.PlayerPetVisits.GetOwnedByContextStreet();
			Debug.Log(visit);
			if(visit != null)
			{
				SetLocalNotification(visit);
				ComeBackPet(visit);
			}
		}
	}
    
	/// <summary>
	/// Removes both handlers added in Initialize.
	/// </summary>
	void OnDestroy()
	{
	    if (gameManager != null)
	    {
	        gameManager.OnBeforeSceneSwitched -= OnSceneSwitched;
	    }
		LSGameManager.OnPlayButtonPushed -= OnPlayButtonPushed;
	}

	#endregion
}
