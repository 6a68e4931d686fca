/*
 * Spawns passersby on weighted random vehicles. Initialize builds a pool of passerby prefab
 * instances and collects the vehicles whose release mission is complete. OnSceneStart downloads
 * those vehicles' asset bundles and returns every pooled passerby; in the Loft scene it also
 * repeats LetPasserbyCome every passerbyInterval seconds. Each spawn may take a pooled object,
 * dress its vehicle and body from the chosen vehicle, attach a mover component and send it into
 * the scene. The pool's get and save hooks keep passerbyOnStreet in step with the objects taken
 * out. Awake must run before Initialize, and Initialize before OnSceneStart.
 */
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Manages all passersby stuff.
/// </summary>
public class PasserbyManager : MonoBehaviour
{
	/// <summary>
	/// Designating order of object pool.
	/// </summary>
	public enum ObjectPoolType
	{
		passerby,
	}

	/// <summary>
	/// Passerby appearance probability.
	/// </summary>
	const int PASSERBY_APPEARANCE_PROBABILITY = 30;
	
	/// <summary>
	/// Passerby prefab data.
	/// </summary>
	private const string PASSERBY_PREFAB_PATH = "Prefab/Passerby/Passerby";
	private const string BODY_PARENT_OBJECT_NAME = "NormalRotation/BodyParent";
	private const string VEHICLE_OBJECT_NAME = "NormalRotation/vehicle";
	
	/// <summary>
	/// Asset bundle download retry interval.
	/// </summary>
	const float ASSET_BUNDLE_DOWNLOAD_RETRY_INTERVAL = 10.0f;

	private const string INVOKE_LET_PASSERBY_COME = "LetPasserbyCome";
	
	private Dictionary<PasserbyVehicle,SsAnimation> vehicleAnimationDictionary;

	/// <summary>
	/// Raised at the end of LetPasserbyCome with the passerby object that has just started
	/// entering.
	/// </summary>
	public event Action<GameObject> OnPasserbyCame;
	/// <summary>
	/// Vehicles allowed to appear, each mapped to its weight for PickRandomWithWeight.
	/// GetReleasedVehicleList builds it and AddReleasedVehicle adds to it.
	/// </summary>
	Dictionary<PasserbyVehicle,float> releasedVehiclesList;

	/// <summary>
	/// Passerby interval.
	/// </summary>
	private int passerbyInterval = 0;
	
	/// <summary>
	/// Passerby on street.
	/// </summary>
	private List<GameObject> passerbyOnStreet = null;
	
	/// <summary>
	/// Passerby object pool.
	/// </summary>
	public Dictionary<ObjectPoolType, SE9GenericObjectPool<GameObject>> PasserbyObjectPool { get; private set; }

	/// <summary>
	/// A Reference of this class.
	/// </summary>
	public static PasserbyManager Instance {get; private set;}

	/// <summary>
	/// Streetの後ろ姿が含まれたバスの一度目の出現はインチキチュートリアルが始まっている間、若しくはイベントで行われる。
	/// その他のバスはバスがコース上に存在しないときしか一度目の出現が行われないようにし、
	/// 置き石が並んだ後でバスが出現していてもチュートリアル中にそのバスが画面に流れてしまわないようにする(#2633)
	/// </summary>
	public bool IsTutorialMissionWaitingOrActive
	{
		get {
			PlayerMissionSet playerMissions = LSGameManager.GameContext.Street.PlayerMissions;
			// Takes the first player mission with id 95. If there is none, the result is false and
			// spawning keeps its normal random roll.
			var tutorialMission = playerMissions.GetPlayerMissionsByMissionId (95).FirstOrDefault ();
			if (tutorialMission == null)
				return false;
			return tutorialMission.Status == player_missions_status.Waiting || tutorialMission.Status == player_missions_status.Active;
		}
	}

	PasserbyVehicleSet passerbyVehicles;
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Sets the static Instance and caches the street context before any other method uses
		// them; passerbyInterval is later passed as the InvokeRepeating period in seconds.
		Instance = this;
		context = LSGameManager.GameContext.Street;
		passerbyOnStreet = new List<GameObject>();
		passerbyInterval = context.BalanceSettings.TimeSpanPassengerAppeared;
		passerbyVehicles = context.PasserbyVehicles;
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		MakeObjectPool();

		// The list is filled before the handler is subscribed, so a release event never reaches a
		// null dictionary.
		releasedVehiclesList = GetReleasedVehicleList();
		LSGameManager.GameContext.Street.PlayerMissions.ReleaseEvent += missionId => {
			AddReleasedVehicle(missionId);
		};
	}
	
	public void OnSceneStart()
	{
		DownloadVehicleAssetBundles();
		// Returns any passersby still out of the pool and cancels a spawn loop left running from
		// an earlier start.
		Reset();
        // Passersby start spawning only in the Loft scene; in other scenes the download and reset
        // still happen.
        if (LSGameManager.CurrentScene == scenes_id.Loft) {
            this.StartCoroutine(StartPasserbyWalkThrough());
        }
	}

	TallaZa.Data.StreetContext context;

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		// Walks backwards because Save calls SaveLogic, which removes the object from
		// passerbyOnStreet while the loop runs.
		for (int cnt = passerbyOnStreet.Count - 1; cnt >= 0; cnt--)
		{
			PasserbyObjectPool[ObjectPoolType.passerby].Save(passerbyOnStreet[cnt]);
		}
		this.CancelInvoke("LetPasserbyCome");
	}

	/// <summary>
	/// Keeps a second download from starting while one is already in progress.
	/// </summary>
	bool assetBundleDownloading = false;
	void DownloadVehicleAssetBundles ()
	{
		if (assetBundleDownloading)
			return;

		// Builds the bundle data of every released vehicle; if the list ends up empty, no download
		// or retry starts.
		var assetBundleDataList = releasedVehiclesList.Keys.Select(x => x.VehicleAssetBundleData).Compact().ToList();
		if (assetBundleDataList.Count == 0)
			return;

		assetBundleDownloading = true;
		var downloader = new LSAssetBundleDownloader();
		// The flag clears on success or failure. After a failure, a retry runs after
		// ASSET_BUNDLE_DOWNLOAD_RETRY_INTERVAL (10 seconds), skipped if this object has been
		// destroyed by then.
		downloader.Download(100, assetBundleDataList)
			.Then(() => assetBundleDownloading = false)
			.Catch(e => {
				Debug.LogWarning(e);
				assetBundleDownloading = false;
				LSTimer.Invoke(() => {
					if(this.IsDestroyed()) return;
					DownloadVehicleAssetBundles();
				}, ASSET_BUNDLE_DOWNLOAD_RETRY_INTERVAL);
			});
	}

	/// <summary>
	/// Passerby walk through.
	/// </summary>
	public IEnumerator StartPasserbyWalkThrough()
	{
		// Starts LetPasserbyCome after 0.01 seconds, then repeats it every passerbyInterval
		// seconds until Reset cancels it. The coroutine itself ends after one frame.
		InvokeRepeating("LetPasserbyCome",0.01f,passerbyInterval);
		yield return null;
	}
	
	/// <summary>
	/// Gets the released vehicle list.
	/// </summary>
	/// <returns>The released vehicle list.</returns>
	Dictionary<PasserbyVehicle,float> GetReleasedVehicleList()
	{
		// Keys use EntityIdEqualityComparer, so Add would throw if two vehicles compare equal
		// under it.
		var dic = new Dictionary<PasserbyVehicle,float>(new EntityIdEqualityComparer<PasserbyVehicle>());
		foreach(var vehicle in passerbyVehicles){
			if(!vehicle.IsValid)
				continue;
			var missionId = vehicle.ReleaseMissionId;
			// A vehicle with a release mission is included only once that mission is complete; a
			// vehicle without one is always included if valid.
			if(missionId!=null){
				if(!context.PlayerMissions.IsPlayerMissionsCompleteByMissionId(missionId.Value, true))
					continue;
			}
			dic.Add(vehicle,vehicle.Weight);
		}
		return dic;
	}
	
	/// <summary>
	/// Adds the released vehicle.
	/// </summary>
	/// <param name="missionId">Mission identifier.</param>
	void AddReleasedVehicle(int missionId)
	{
		bool changed = false;
		foreach(var vehicle in passerbyVehicles){
			var releaseMissionId = vehicle.ReleaseMissionId;
			if(releaseMissionId!=null){
				// Only vehicles tied to the released mission are added; ones already present are
				// skipped, so a repeated event changes nothing and starts no download.
				if(missionId == vehicle.ReleaseMissionId.Value){
					if(!releasedVehiclesList.ContainsKey(vehicle)){
						releasedVehiclesList.Add(vehicle,vehicle.Weight);
						changed = true;
					}
				}
			}
		}
		
		if (changed)
			DownloadVehicleAssetBundles();
	}
	
	/// <summary>
	/// Makes object pool.
	/// </summary>
	void MakeObjectPool()
	{
		PasserbyObjectPool = new Dictionary<ObjectPoolType, SE9GenericObjectPool<GameObject>>();

		// passerby.
		var passerbyPool = new SE9GenericObjectPool<GameObject>();
		passerbyPool.CreateLogic = () =>
		{
			GameObject prefab = (GameObject)Resources.Load(PASSERBY_PREFAB_PATH, typeof(GameObject));
			GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
			instance.transform.parent = LSGameManager.Instance.ForegroundCharacters.transform;
			instance.transform.localScale = Vector3.one;
			instance.transform.localRotation = Quaternion.Euler (Vector3.zero);
			instance.layer = LayerMask.NameToLayer(NGUIDepthConstants.LAYER_NAME_FOREGROUND_3D);
			// Activating the instance and body once before deactivating lets Unity run Awake on
			// their components, so a pooled object starts inactive but initialised.
			instance.SetActive(true);
			PasserbyController pc = instance.GetComponent<PasserbyController>();
			GameObject body = pc.body;
			body.layer = LayerMask.NameToLayer(NGUIDepthConstants.LAYER_NAME_FOREGROUND_3D);
			body.SetActive(true);
			instance.SetActive(false);
			return instance;
		};
		
		passerbyPool.GetLogic = passerbyObject =>
		{
			// Every object handed out is tracked as on the street until SaveLogic removes it
			// again.
			passerbyOnStreet.Add(passerbyObject);
			return passerbyObject;
		};
		
		passerbyPool.SaveLogic = passerbyObject =>
		{
			PasserbyController pc = passerbyObject.GetComponent<PasserbyController>();
			// The controller is reset before the object is deactivated and dropped from
			// passerbyOnStreet.
			pc.Reset();
			passerbyObject.SetActive(false);
			passerbyOnStreet.Remove(passerbyObject);
			return passerbyObject;
		};
		
		PasserbyObjectPool.Add(ObjectPoolType.passerby, passerbyPool);
	}
	
	/// <summary>
	/// Let passerby come.
	/// </summary>
	void LetPasserbyCome()
	{
		var vehicle = GetRandomVehicle();
		if(vehicle==null)
			return;
		
		// While the mission checked by IsTutorialMissionWaitingOrActive is waiting or active, the
		// roll is skipped and every tick spawns.
		if (!IsTutorialMissionWaitingOrActive)
		{
			// Looking up passerby appearance probability.
			int randomResult = UnityEngine.Random.Range(0, 100);
			// Range(0, 100) gives 0 to 99, and values 0 to 30 pass, so about 31 ticks in 100
			// spawn.
			if (randomResult > PASSERBY_APPEARANCE_PROBABILITY)
			{
				return;
			}
		}

		LSSmartAssetBundleRef assetBundleRef = vehicle.LoadVehicleAssetBundle();
		// If the vehicle's bundle is not loaded, the tick ends before a pooled object is taken.
		if (assetBundleRef == null) {
			// ここに到るケースは滅多にないと思うが、とりあえず無視することにした(#2723)
			Debug.Log("Failed to load asset bundle. not yet downloaded?");
			return;
		}

		GameObject passerbyObject = PasserbyObjectPool[ObjectPoolType.passerby].Get(false);
		passerbyObject.SetActive(true);
		
		// init car
		var vehicleGo = passerbyObject.transform.Find(VEHICLE_OBJECT_NAME).gameObject;
		vehicleGo.transform.localPosition = vehicle.VehiclePosition;
		vehicleGo.transform.localRotation = Quaternion.identity;
		float size = vehicle.VehicleSize;
		// Scales only x and y by VehicleSize; a size of 1.5 gives (1.5, 1.5, 1).
		vehicleGo.transform.localScale = new Vector3(size, size, 1f);
		SsSprite sprite = vehicleGo.GetComponent<SsSprite>();
		assetBundleRef.LoadMainSsAnimation(sprite);
		
		// init body
		var bodyGo = passerbyObject.transform.Find(BODY_PARENT_OBJECT_NAME).gameObject;
		bodyGo.transform.localPosition = vehicle.CharacterPosition;
		CharacterSprite characterSprite = bodyGo.GetComponent<CharacterSprite>();
		characterSprite.SetHFlip(MovingVector.EAST);
		// Skater and Scooter get their own motions; every other animation type falls back to the
		// Car motion.
		characterSprite.SetBaseMotion(GetCharacterMotionType(vehicle.AnimationType));
		characterSprite.SetSpeed(1f);
		var gameContext = LSGameManager.GameContext;
		CharacterHelper.AttachRandomPartsTo(gameContext, bodyGo, true);
		
		// Add script body movement to passerby object.
		var type = GetBodyMoverType(vehicle.AnimationType);
		// Adds the mover by type name: PlaneMover for Plane vehicles, PasserbyMover for all
		// others.
		passerbyObject.AddComponent(type.ToString());

		// init visitor shopper
		VisitorShopper shopper = bodyGo.GetComponent(typeof(VisitorShopper)) as VisitorShopper;
		// The shopper component is optional; its rank is taken from the vehicle only when it
		// exists.
		if (shopper != null) {
			shopper.SetVisitorRank(vehicle.VisitorRank);
		}

		// set passerby params
		PasserbyController pController = passerbyObject.GetComponent(typeof(PasserbyController)) as PasserbyController;
		pController.PasserbyData = vehicle;
		
		// PasserbyData is set first because ComeIntoScene starts the movement; listeners are told
		// after the passerby is moving.
		pController.ComeIntoScene();
		if (OnPasserbyCame != null) {
			OnPasserbyCame(pController.gameObject);
		}
	}
	
	/// <summary>
	/// Gets the passerby vehicle type.
	/// </summary>
	/// <returns>The passerby vehicle type.</returns>
	PasserbyVehicle GetRandomVehicle()
	{
		// Picks one key of releasedVehiclesList, with keys that have higher weights picked more
		// often.
		return releasedVehiclesList.PickRandomWithWeight();
	}
	
	/// <summary>
	/// Gets the type of the body.
	/// </summary>
	/// <returns>The body type.</returns>
	CharacterMotionType GetCharacterMotionType(passerby_vehicles_animation_type animationType)
	{
		switch(animationType)
		{
		case passerby_vehicles_animation_type.Skater:
			return CharacterMotionType.Skate;
		case passerby_vehicles_animation_type.Scooter:
			return CharacterMotionType.Scooter;
		// Plane, and any type not listed, uses the Car motion.
		default:
			return CharacterMotionType.Car;
		}
	}
	
	/// <summary>
	/// Gets the type of the body type.
	/// </summary>
	/// <returns>The body type type.</returns>
	System.Type GetBodyMoverType(passerby_vehicles_animation_type animationType)
	{
		switch(animationType)
		{
		case passerby_vehicles_animation_type.Plane:
			return typeof(PlaneMover);
		default:
			return typeof(PasserbyMover);
		}
	}

	/// <summary>
	/// Gets passersby, used to launch event.
	/// </summary>
	/// <returns>Collection of passerby GameObject.</returns>
	public IEnumerable<GameObject> GetPassersby ()
	{
		if (passerbyOnStreet == null)
			return Enumerable.Empty<GameObject>();
		// Returns the live list itself, so it changes as passersby are taken from or saved to the
		// pool.
		return passerbyOnStreet;
	}
}
