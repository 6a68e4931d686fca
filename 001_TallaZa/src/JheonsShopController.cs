/*
 * Makes the Jheon character appear from a building whose stock icon is clicked. Awake caches the
 * player's Jheon state, the icon controller and the global Jheon settings. It subscribes to
 * stock-icon clicks only when settings exist. Start can bring Jheon out at once in the player's
 * own scene. Each later click runs a chain of guards, then a random roll against the configured
 * appearance probability.
 */
using UnityEngine;

public class JheonsShopController : MonoBehaviour
{
    PlayerJheon playerJheonData;
    HelperJheonController jheon;
    BuildingIconController buildingIconController;
    JheonSettings settings;


    void Awake()
    {
        playerJheonData = LSGameManager.GameContext.Street.PlayerJheon;
        buildingIconController = GetComponent<BuildingIconController>();
        settings = LSGameManager.GameContext.JheonSettings;
        // Without settings, the method returns before subscribing, so clicks are never handled for
        // this building.
        if (settings == null)
        {
            Debug.LogError("there are no jheon settings.");
            return;
        }
        buildingIconController.OnStockIconClicked += OnStockIconClicked;
    }


    void Start()
    {
        // The immediate appearance happens only in the player's own scene and only when the player
        // can acquire the won item.
        if (!LSGameManager.IsPlayerScene) return;
        if (!playerJheonData.CanAcquireWonItem) return;
        LetJheonAppear();
    }


    void OnStockIconClicked(BuildingIconController sender)
    {
        if (settings == null) return;

        // The guards run in order: help already requested, Jheon already active on screen, then
        // CanRequestHelp. The random roll happens only after all three pass.
        if (playerJheonData.HelpRequested)
        {
            return;
        }

        // すでに画面上にいる場合発生しない
        if (jheon != null && jheon.gameObject.activeSelf)
        {
            return;
        }

        if (!playerJheonData.CanRequestHelp())
        {
            return;
        }


        // 発生するかどうか判定する
        if (Random.value <= settings.AppearanceProbability)
        {
            jheon = LetJheonAppear();
        }
    }

    HelperJheonController LetJheonAppear()
    {
        var objectManager = CharacterObjectManager.Instance;
        // The character object comes from the shared CharacterObjectManager; this controller only
        // reads the HelperJheonController component from it.
        GameObject obj = objectManager.GetOrGenerate(characters_id.Jheon);

        return obj.GetComponent<HelperJheonController>();
    }

    void OnDestroy()
    {
        if (buildingIconController != null)
        {
            buildingIconController.OnStockIconClicked -= OnStockIconClicked;
        }
    }
}
