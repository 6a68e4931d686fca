/*
 * Holds the layer and tag names as string constants so other code can name them by identifier
 * instead of repeating literals, and gathers them into LayerNameList and TagNameList in
 * declaration order. Each value must match the name set up in the Unity project's tag and layer
 * settings character for character, case included, because Unity resolves layers and tags by their
 * text. The fields are const, so their values are copied into calling code when it compiles, and a
 * changed value only reaches callers that are rebuilt. The two lists are static readonly, which
 * fixes only the reference: any code can still add, remove or reorder their contents at runtime.
 */
using System.Collections.Generic;

//モデルなどのLayerを定義
public static class LSGlobals
{
    // Layers
    public const string LAYER_NAME_DEFAULT           = "Default";
    /// <summary>
    /// Together with Default above and the next three entries, these are Unity's built-in layer
    /// names, which the engine defines itself, so these values have to keep exactly the engine's
    /// spelling.
    /// </summary>
    public const string LAYER_NAME_TRANSPARENTFX     = "TransparentFX";
    /// <summary>
    /// The value contains a space, and every lookup of this layer by name has to include that
    /// space.
    /// </summary>
    public const string LAYER_NAME_IGNORE_RAYCAST    = "Ignore Raycast";
    /// <summary>
    /// Layers and tags are separate name sets in Unity, so this value can be the same text as
    /// TAG_NAME_WATER without the two clashing or depending on each other.
    /// </summary>
    public const string LAYER_NAME_WATER             = "Water";
    public const string LAYER_NAME_UI                = "UI";
    /// <summary>
    /// From here on the layer names come from the project, not the engine, so each must exist in
    /// the project's layer settings with exactly this spelling.
    /// </summary>
    public const string LAYER_NAME_ACTOR             = "Actor";
    public const string LAYER_NAME_STATICUI          = "StaticUI";
    public const string LAYER_NAME_DIALOGDRAGGABLE   = "DialogDraggable";
    /// <summary>
    /// The value and the identifier share this spelling; the string, not the identifier, is what
    /// has to match the layer defined in the project, so the two cannot be changed apart.
    /// </summary>
    public const string LAYER_NAME_BACGROUND         = "Bacground";
    public const string LAYER_NAME_PANEL             = "Panel";
    public const string LAYER_NAME_DRAGGABLE         = "Draggable";
    public const string LAYER_NAME_DIALOG            = "Dialog";
    public const string LAYER_NAME_OVERLAP           = "Overlap";
    /// <summary>
    /// Also the text of TAG_NAME_FLOOR; the layer and the tag are looked up in different tables, so
    /// changing one value does not change the other.
    /// </summary>
    public const string LAYER_NAME_FLOOR             = "Floor";
    public const string LAYER_NAME_LOFT              = "Loft";
    public const string LAYER_NAME_FOREST            = "Forest";
    /// <summary>
    /// Shares its text with TAG_NAME_CRAFT in the same way as the Floor and Water pairs.
    /// </summary>
    public const string LAYER_NAME_CRAFT             = "Craft";    
    public const string LAYER_NAME_FOREGROUND3D      = "Foreground3D";
    /// <summary>
    /// A C# identifier cannot begin with a digit, so the constant is named LAYER_NAME_2DFORICONS
    /// while the value keeps its leading digit and mixed case.
    /// </summary>
    public const string LAYER_NAME_2DFORICONS        = "2DforIcons";
    public const string LAYER_NAME_STARTAPPLICATION  = "StartApplication";
    public const string LAYER_NAME_LOADINGANIMATION  = "LoadingAnimation";
    public const string LAYER_NAME_MINIGAME          = "MiniGame";
    public const string LAYER_NAME_STOPPER           = "Stopper";
    public const string LAYER_NAME_FISHGAMETRIGGER   = "FishGameTrigger";    
    public const string LAYER_NAME_STATUSBAR         = "StatusBar";
    public const string LAYER_NAME_FLYINGOBJECT      = "FlyingObject";
    public const string LAYER_NAME_MAINMENU          = "MainMenu";
    public const string LAYER_NAME_INVISIBLEWALL     = "InvisibleWall";
    /// <summary>
    /// Unity allows at most 32 layers in all, so the 29 names here leave little room; a new layer
    /// constant must also be appended to LayerNameList for code that walks that list to see it.
    /// </summary>
    public const string LAYER_NAME_UICAMERA3D        = "UICamera3D"; 

    // Tags
    public const string TAG_NAME_UNTAGGED                   = "Untagged";
    /// <summary>
    /// With Untagged above and the entries down to GameController, these are Unity's built-in tags,
    /// supplied by the engine, so these values must keep the engine's spelling.
    /// </summary>
    public const string TAG_NAME_RESPAWN                    = "Respawn";
    public const string TAG_NAME_FINISH                     = "Finish";
    public const string TAG_NAME_EDITORONLY                 = "EditorOnly";
    public const string TAG_NAME_MAINCAMERA                 = "MainCamera";
    public const string TAG_NAME_PLAYER                     = "Player";
    public const string TAG_NAME_GAMECONTROLLER             = "GameController";
    /// <summary>
    /// From here on the tags are defined by the project and must be added to its tag settings with
    /// exactly these values.
    /// </summary>
    public const string TAG_NAME_FISH                       = "Fish";
    public const string TAG_NAME_WATER                      = "Water";
    public const string TAG_NAME_ROOT3DPANEL                = "root3dPanel";
    public const string TAG_NAME_HOUSE                      = "House";
    public const string TAG_NAME_SHOP                       = "Shop";
    public const string TAG_NAME_DECO                       = "Deco";
    /// <summary>
    /// Tag comparison is exact, so the lower-case first letter in this value and in several that
    /// follow is part of the name.
    /// </summary>
    public const string TAG_NAME_UNDERCONSTRUCTION          = "underConstruction";
    public const string TAG_NAME_CHARACTER                  = "character";
    public const string TAG_NAME_MOVE                       = "move";
    public const string TAG_NAME_REPLACE                    = "replace";
    public const string TAG_NAME_FACTORY                    = "factory";
    /// <summary>
    /// underDeployment, replace and move form a set that later entries partly repeat with Road,
    /// Floor, Wallpaper and Pin suffixes; a new variant has to keep the same lower-case prefix
    /// spelling.
    /// </summary>
    public const string TAG_NAME_UNDERDEPLOYMENT            = "underDeployment";
    public const string TAG_NAME_UPGRADEICON                = "UpgradeIcon";
    public const string TAG_NAME_UNDERGENERATINGITEM        = "underGeneratingItem";
    public const string TAG_NAME_SCENELIMITLEFT             = "SceneLimitLeft";
    public const string TAG_NAME_SCENELIMITRIGHT            = "SceneLimitRight";
    public const string TAG_NAME_ICON                       = "Icon";
    public const string TAG_NAME_CAMERA3D                   = "Camera3D";
    public const string TAG_NAME_LEFTSCROLLOBJECT           = "LeftScrollObject";
    public const string TAG_NAME_RIGHTSCROLLOBJECT          = "RightScrollObject";
    public const string TAG_NAME_HIDDENOBJECT               = "HiddenObject";
    public const string TAG_NAME_FX                         = "Fx";
    public const string TAG_NAME_FLOOR                      = "Floor";
    public const string TAG_NAME_DROPMENU                   = "DropMenu";
    public const string TAG_NAME_FRIENDNPCPANEL             = "FriendNpcPanel";
    public const string TAG_NAME_STATUSMOTIONPARENT         = "StatusMotionParent";
    public const string TAG_NAME_SKY                        = "Sky";
    public const string TAG_NAME_FRIENDLABEL                = "FriendLabel";
    public const string TAG_NAME_DIALOGMESSAGE              = "DialogMessage";
    public const string TAG_NAME_TAPANIMATIONTARGET         = "TapAnimationTarget";
    public const string TAG_NAME_CRAFT                      = "Craft";
    /// <summary>
    /// The value is used exactly as written, like the neighbouring MapForest and MapCraft.
    /// </summary>
    public const string TAG_NAME_MAPYANEURA                 = "MapYaneura";
    public const string TAG_NAME_MAPFOREST                  = "MapForest";
    public const string TAG_NAME_MAPCRAFT                   = "MapCraft";
    public const string TAG_NAME_ROOT3D                     = "Root3d";
    public const string TAG_NAME_ROOT2D                     = "Root2d";
    public const string TAG_NAME_FADE                       = "Fade";
    public const string TAG_NAME_TAPANIMATION               = "TapAnimation";
    public const string TAG_NAME_LABEL                      = "Label";
    public const string TAG_NAME_MAINMENUTRIGGER            = "MainMenuTrigger";
    public const string TAG_NAME_MAINMENUSHOP               = "MainMenuShop";
    public const string TAG_NAME_STATICCAMERA2D             = "StaticCamera2D";
    /// <summary>
    /// The first of the ShopMenuTab values; the others are declared further down, not next to this
    /// one, so search by the prefix to find them all.
    /// </summary>
    public const string TAG_NAME_SHOPMENUTABSWEETS          = "ShopMenuTabSweets";
    public const string TAG_NAME_GATE                       = "Gate";
    public const string TAG_NAME_TAPPEDMELODYTARGET         = "TappedMelodyTarget";
    public const string TAG_NAME_SPECIAL                    = "Special";
    public const string TAG_NAME_THEME                      = "Theme";
    public const string TAG_NAME_SHOPTOPMENUAREA            = "ShopTopMenuArea";
    public const string TAG_NAME_LEWIS                      = "Lewis";
    public const string TAG_NAME_ALICE                      = "Alice";
    public const string TAG_NAME_BACKGROUNDPANEL            = "BackgroundPanel";
    public const string TAG_NAME_ICONSCONTAINER             = "IconsContainer";
    public const string TAG_NAME_UNDERDEPLOYMENTROAD        = "underDeploymentRoad";
    /// <summary>
    /// Road, Floor, Wallpaper and Pin each have a plain tag beside prefixed variants such as
    /// underDeploymentRoad; the prefix stays lower case and the suffix keeps its capital.
    /// </summary>
    public const string TAG_NAME_ROAD                       = "Road";
    public const string TAG_NAME_UNDERDEPLOYMENTFLOOR       = "underDeploymentFloor";
    public const string TAG_NAME_REPLACEFLOOR               = "replaceFloor"; 
    public const string TAG_NAME_STATUSOBJECTTARGET         = "StatusObjectTarget";
    public const string TAG_NAME_LOFTSKY                    = "LoftSky";
    public const string TAG_NAME_FORESTSKY                  = "ForestSky";
    public const string TAG_NAME_KESERANPASARANGAMEFIELD   = "KeseranPasaranGameField";
    public const string TAG_NAME_2DICONCAMERA               = "2DIconCamera";
    public const string TAG_NAME_DRAGGABLECAMERA            = "DraggableCamera";
    public const string TAG_NAME_FRIENDICON                 = "FriendIcon";
    /// <summary>
    /// Shares the ShopMenuTab prefix with TAG_NAME_SHOPMENUTABSWEETS; the set continues below with
    /// Forest, Coin, Marble, PremiumGacha and Craft.
    /// </summary>
    public const string TAG_NAME_SHOPMENUTABHOUSE           = "ShopMenuTabHouse";
    public const string TAG_NAME_SHOPMENUTABSHOP            = "ShopMenuTabShop";
    public const string TAG_NAME_SHOPMENUTABDECO            = "ShopMenuTabDeco";
    public const string TAG_NAME_SHOPMENUTABSPECIAL         = "ShopMenuTabSpecial";
    public const string TAG_NAME_CARNIVALBUTTON             = "CarnivalButton";
    public const string TAG_NAME_RIVER                      = "River";
    public const string TAG_NAME_MAINMENUFRIEND             = "MainMenuFriend";
    public const string TAG_NAME_SHOPMENUTABFOREST          = "ShopMenuTabForest";
    public const string TAG_NAME_COINOBJECT                 = "CoinObject";
    public const string TAG_NAME_KESERANPASARAN             = "KeseranPasaran";
    public const string TAG_NAME_SHOPMENUTABCOIN            = "ShopMenuTabCoin";
    public const string TAG_NAME_SHOPMENUTABMARBLE          = "ShopMenuTabMarble";
    public const string TAG_NAME_SHOPMENUTABPREMIUMGACHA    = "ShopMenuTabPremiumGacha";
    public const string TAG_NAME_SHOPMENUTABCRAFT           = "ShopMenuTabCraft";
    public const string TAG_NAME_PALETTEMODE                = "PaletteMode";
    public const string TAG_NAME_PALETTEMOVEOBJECT          = "PaletteMoveObject";
    public const string TAG_NAME_PALETTEITEMS               = "PaletteItems";
    public const string TAG_NAME_MAINMENUITEM               = "MainMenuItem";
    public const string TAG_NAME_PALETTESELECTED            = "PaletteSelected";
    public const string TAG_NAME_OBAKEPARENT                = "ObakeParent";
    public const string TAG_NAME_FIREWORKPARENT             = "FireworkParent";
    /// <summary>
    /// Camera tags are spread through the block, among them MainCamera, Camera3D, StaticCamera2D,
    /// 2DIconCamera, DraggableCamera, this one and StatusBarCamera2D, so their position gives no
    /// grouping.
    /// </summary>
    public const string TAG_NAME_MAINMENUCAMERA2D           = "MainMenuCamera2D";
    public const string TAG_NAME_STATUSBARCAMERA2D          = "StatusBarCamera2D";
    public const string TAG_NAME_RESIDENTPANELCLOCKBUTTON   = "ResidentPanelClockButton";
    public const string TAG_NAME_DIALOGDRAGGABLECAMERA      = "DialogDraggableCamera";
    public const string TAG_NAME_UNDERDEPLOYMENTWALLPAPER   = "underDeploymentWallpaper";
    public const string TAG_NAME_WALLPAPER                  = "Wallpaper";
    public const string TAG_NAME_REPLACEWALLPAPER           = "replaceWallpaper";
    public const string TAG_NAME_MOVEWALLPAPER              = "moveWallpaper";
    /// <summary>
    /// The value is entirely lower case, like move and replace, so it differs from any capitalised
    /// spelling of the same word.
    /// </summary>
    public const string TAG_NAME_INSERT                     = "insert";
    public const string TAG_NAME_SWEETSCATCHFIELD           = "SweetsCatchField";
    public const string TAG_NAME_SWEETSCATCHGROUND          = "SweetsCatchGround";
    public const string TAG_NAME_SWEETSSUNLIGHT             = "SweetsSunLight";
    public const string TAG_NAME_WALLPAPERPARENT            = "WallpaperParent";
    /// <summary>
    /// Left and right notify icons get separate values, as do the scene limits and scroll objects
    /// above.
    /// </summary>
    public const string TAG_NAME_NOTIFYICONLEFT             = "NotifyIconLeft";
    public const string TAG_NAME_NOTIFYICONRIGHT            = "NotifyIconRight";
    public const string TAG_NAME_DECODEPLOYBUTTON           = "DecoDeployButton";
    /// <summary>
    /// Pin follows the same plain, underDeployment, replace and move pattern as Wallpaper just
    /// above.
    /// </summary>
    public const string TAG_NAME_PIN                        = "Pin";
    public const string TAG_NAME_UNDERDEPLOYMENTPIN         = "underDeploymentPin";
    public const string TAG_NAME_REPLACEPIN                 = "replacePin";
    public const string TAG_NAME_MOVEPIN                    = "movePin";
    /// <summary>
    /// A new tag needs more than the constant: the value must also be appended to TagNameList for
    /// code that walks that list, and added to the project's tag settings.
    /// </summary>
    public const string TAG_NAME_BUILDINGRANGESELECTION    = "BuildingRangeSelection";

    //Layerの名前のリスト
    public static readonly List<string> LayerNameList = new List<string>
    {
        LAYER_NAME_DEFAULT,
        LAYER_NAME_TRANSPARENTFX,
        LAYER_NAME_IGNORE_RAYCAST,
        LAYER_NAME_WATER,
        LAYER_NAME_UI,
        LAYER_NAME_ACTOR,
        LAYER_NAME_STATICUI,
        LAYER_NAME_DIALOGDRAGGABLE,
        LAYER_NAME_BACGROUND,
        LAYER_NAME_PANEL,
        LAYER_NAME_DRAGGABLE,
        LAYER_NAME_DIALOG,
        LAYER_NAME_OVERLAP,
        LAYER_NAME_FLOOR,
        LAYER_NAME_LOFT,
        LAYER_NAME_FOREST,
        LAYER_NAME_CRAFT,
        LAYER_NAME_FOREGROUND3D,
        LAYER_NAME_2DFORICONS,
        LAYER_NAME_STARTAPPLICATION,
        LAYER_NAME_LOADINGANIMATION,
        LAYER_NAME_MINIGAME,
        LAYER_NAME_STOPPER,
        LAYER_NAME_FISHGAMETRIGGER,
        LAYER_NAME_STATUSBAR,
        LAYER_NAME_FLYINGOBJECT,
        LAYER_NAME_MAINMENU,
        LAYER_NAME_INVISIBLEWALL,
        LAYER_NAME_UICAMERA3D
    };

    //Tagの名前のリスト
    public static readonly List<string> TagNameList = new List<string>
    {
        TAG_NAME_UNTAGGED,
        TAG_NAME_RESPAWN,
        TAG_NAME_FINISH,
        TAG_NAME_EDITORONLY,
        TAG_NAME_MAINCAMERA,
        TAG_NAME_PLAYER,
        TAG_NAME_GAMECONTROLLER,
        TAG_NAME_FISH,
        TAG_NAME_WATER,
        TAG_NAME_ROOT3DPANEL,
        TAG_NAME_HOUSE,
        TAG_NAME_SHOP,
        TAG_NAME_DECO,
        TAG_NAME_UNDERCONSTRUCTION,
        TAG_NAME_CHARACTER,
        TAG_NAME_MOVE,
        TAG_NAME_REPLACE,
        TAG_NAME_FACTORY,
        TAG_NAME_UNDERDEPLOYMENT,
        TAG_NAME_UPGRADEICON,
        TAG_NAME_UNDERGENERATINGITEM,
        TAG_NAME_SCENELIMITLEFT,
        TAG_NAME_SCENELIMITRIGHT,
        TAG_NAME_ICON,
        TAG_NAME_CAMERA3D,
        TAG_NAME_LEFTSCROLLOBJECT,
        TAG_NAME_RIGHTSCROLLOBJECT,
        TAG_NAME_HIDDENOBJECT,
        TAG_NAME_FX,
        TAG_NAME_FLOOR,
        TAG_NAME_DROPMENU,
        TAG_NAME_FRIENDNPCPANEL,
        TAG_NAME_STATUSMOTIONPARENT,
        TAG_NAME_SKY,
        TAG_NAME_FRIENDLABEL,
        TAG_NAME_DIALOGMESSAGE,
        TAG_NAME_TAPANIMATIONTARGET,
        TAG_NAME_CRAFT,
        TAG_NAME_MAPYANEURA,
        TAG_NAME_MAPFOREST,
        TAG_NAME_MAPCRAFT,
        TAG_NAME_ROOT3D,
        TAG_NAME_ROOT2D,
        TAG_NAME_FADE,
        TAG_NAME_TAPANIMATION,
        TAG_NAME_LABEL,
        TAG_NAME_MAINMENUTRIGGER,
        TAG_NAME_MAINMENUSHOP,
        TAG_NAME_STATICCAMERA2D,
        TAG_NAME_SHOPMENUTABSWEETS,
        TAG_NAME_GATE,
        TAG_NAME_TAPPEDMELODYTARGET,
        TAG_NAME_SPECIAL,
        TAG_NAME_THEME,
        TAG_NAME_SHOPTOPMENUAREA,
        TAG_NAME_LEWIS,
        TAG_NAME_ALICE,
        TAG_NAME_BACKGROUNDPANEL,
        TAG_NAME_ICONSCONTAINER,
        TAG_NAME_UNDERDEPLOYMENTROAD,
        TAG_NAME_ROAD,
        TAG_NAME_UNDERDEPLOYMENTFLOOR,
        TAG_NAME_REPLACEFLOOR,
        TAG_NAME_STATUSOBJECTTARGET,
        TAG_NAME_LOFTSKY,
        TAG_NAME_FORESTSKY,
        TAG_NAME_KESERANPASARANGAMEFIELD, 
        TAG_NAME_2DICONCAMERA,
        TAG_NAME_DRAGGABLECAMERA,
        TAG_NAME_FRIENDICON,
        TAG_NAME_SHOPMENUTABHOUSE,
        TAG_NAME_SHOPMENUTABSHOP,
        TAG_NAME_SHOPMENUTABDECO,
        TAG_NAME_SHOPMENUTABSPECIAL,
        TAG_NAME_CARNIVALBUTTON,
        TAG_NAME_RIVER,
        TAG_NAME_MAINMENUFRIEND,
        TAG_NAME_SHOPMENUTABFOREST,
        TAG_NAME_COINOBJECT,
        TAG_NAME_KESERANPASARAN,
        TAG_NAME_SHOPMENUTABCOIN,
        TAG_NAME_SHOPMENUTABMARBLE,
        TAG_NAME_SHOPMENUTABPREMIUMGACHA,
        TAG_NAME_SHOPMENUTABCRAFT,
        TAG_NAME_PALETTEMODE,
        TAG_NAME_PALETTEMOVEOBJECT,
        TAG_NAME_PALETTEITEMS,
        TAG_NAME_MAINMENUITEM,
        TAG_NAME_PALETTESELECTED,
        TAG_NAME_OBAKEPARENT,
        TAG_NAME_MAINMENUCAMERA2D,
        TAG_NAME_STATUSBARCAMERA2D,
        TAG_NAME_RESIDENTPANELCLOCKBUTTON,
        TAG_NAME_UNDERDEPLOYMENTWALLPAPER,
        TAG_NAME_WALLPAPER,
        TAG_NAME_REPLACEWALLPAPER,
        TAG_NAME_MOVEWALLPAPER,
        TAG_NAME_INSERT,
        TAG_NAME_SWEETSCATCHFIELD,
        TAG_NAME_SWEETSCATCHGROUND,
        TAG_NAME_SWEETSSUNLIGHT,
        TAG_NAME_WALLPAPERPARENT,
        TAG_NAME_NOTIFYICONLEFT,
        TAG_NAME_NOTIFYICONRIGHT,
        TAG_NAME_DECODEPLOYBUTTON,
        TAG_NAME_PIN,
        TAG_NAME_UNDERDEPLOYMENTPIN,
        TAG_NAME_REPLACEPIN,
        TAG_NAME_MOVEPIN,
        TAG_NAME_BUILDINGRANGESELECTION
    };
}
