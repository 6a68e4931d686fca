/// <summary>
/// Gathers sprite names as compile-time string constants, each named by a prefix for the atlas or
/// sheet it is listed under, followed by the sprite name in upper case. The class has no state or
/// methods; other code reads these strings wherever a sprite is picked by name. Because they are
/// const, each value is copied into the calling code at compile time, so an edited value only takes
/// effect in callers that are rebuilt. The same text can appear under several prefixes, such as
/// "background" or "coin", so the string alone does not say which atlas a sprite comes from.
/// </summary>
public static class LSSpriteNames
{
    /// <summary>
    /// In most groups the constant name is the value upper-cased with the prefix in front, e.g.
    /// "panel_background_02" becomes BACKGROUNDATLAS_PANEL_BACKGROUND_02; the exceptions are marked
    /// further down.
    /// </summary>
    public const string BACKGROUNDATLAS_PANEL_BACKGROUND_02 = "panel_background_02";

    public const string BACKGROUNDATLAS_PANEL_BACKGROUND = "panel_background";

    public const string BACKGROUNDATLAS_LIST_BACKGROUND_GEAR_PINK = "list_background_gear_pink";

    public const string BACKGROUNDATLAS_PANEL_BACKGROUND_PLAIN = "panel_background_plain";

    public const string BACKGROUNDATLAS_BACKGROUND_GEAR_WHITE = "background_gear_white";

    /// <summary>
    /// The three conversation windows are separate sprites: a narrator window and two talk windows
    /// that differ only by their _left and _right suffixes.
    /// </summary>
    public const string CONVERSATIONATLAS_WINDOW_NARRATOR = "window_narrator";

    public const string CONVERSATIONATLAS_WINDOW_TALK_LEFT = "window_talk_left";

    public const string CONVERSATIONATLAS_WINDOW_TALK_RIGHT = "window_talk_right";

    /// <summary>
    /// COMMONATLAS is the largest group and runs to COMMONATLAS_BTN_LARRYCARD_1. Its buttons come
    /// in plain and _on pairs, with the _on halves declared together further down, from
    /// COMMONATLAS_BTN_OK_ON on.
    /// </summary>
    public const string COMMONATLAS_BTN_ORANGE = "btn_orange";

    public const string COMMONATLAS_BACKGROUND_DARKBROWN_LINE_BROWN = "background_darkbrown_line_brown";

    public const string COMMONATLAS_BACKGROUND_GRA_BLUE = "background_gra_blue";

    public const string COMMONATLAS_BACKGROUND_WHITE = "background_white";

    public const string COMMONATLAS_BACKGROUND_WHITE_2 = "background_white_2";

    public const string COMMONATLAS_BACKGROUND_WHITE_LINE_BEIGE = "background_white_line_beige";

    public const string COMMONATLAS_BTN_RED = "btn_red";

    public const string COMMONATLAS_TRANSFER_BACKGROUND_GREEN = "transfer_background_green";

    public const string COMMONATLAS_BTN_GREEN = "btn_green";

    public const string COMMONATLAS_BTN_CANCEL = "btn_cancel";

    public const string COMMONATLAS_TRANSFER_ARROW = "transfer_arrow";

    public const string COMMONATLAS_TRANSFER_BACKGROUND_RED = "transfer_background_red";

    public const string COMMONATLAS_ICON_TIME = "icon_time";

    public const string COMMONATLAS_BACKGROUND_WHITE_LINE_BROWN_2 = "background_white_line_brown_2";

    public const string COMMONATLAS_BACKGROUND_WHITE_LINE_BEIGE_LARGE = "background_white_line_beige_large";

    public const string COMMONATLAS_BACKGROUND_WHITE_SQUARE = "background_white_square";

    public const string COMMONATLAS_BTN_OK = "btn_ok";

    public const string COMMONATLAS_ICON_SPECIAL = "icon_special";

    public const string COMMONATLAS_ICON_SHOP = "icon_shop";

    public const string COMMONATLAS_ICON_MARBLE = "icon_marble";

    public const string COMMONATLAS_ICON_BONUS = "icon_bonus";

    public const string COMMONATLAS_ICON_CAMERA = "icon_camera";

    /// <summary>
    /// "marble", "coin" and "heart" are also the values of MISCELLANEOUSATLAS_MARBLE,
    /// MISCELLANEOUSATLAS_COIN and MISCELLANEOUSATLAS_HEART, so each pair holds equal strings and
    /// only the prefix records which atlas each was listed under.
    /// </summary>
    public const string COMMONATLAS_MARBLE = "marble";

    public const string COMMONATLAS_COIN = "coin";

    /// <summary>
    /// Unlike its neighbours, this value is not the constant name lower-cased: it has an _icon
    /// suffix that the name lacks, so searching by constant name and by sprite name gives different
    /// text.
    /// </summary>
    public const string COMMONATLAS_PEKOTA = "pekota_icon";

    /// <summary>
    /// This is the only COMMONATLAS value with a capital letter, and the text is kept exactly as
    /// "Replacement".
    /// </summary>
    public const string COMMONATLAS_REPLACEMENT = "Replacement";

    /// <summary>
    /// The bare value "background" is also held by MAPATLAS_BACKGROUND and
    /// PROGRESSBARATLAS_BACKGROUND, so three constants share one string.
    /// </summary>
    public const string COMMONATLAS_BACKGROUND = "background";

    public const string COMMONATLAS_BACKGROUND_CUBE_PINK = "background_cube_pink";

    public const string COMMONATLAS_BACKGROUND_PINK_SQUARE = "background_pink_square";

    public const string COMMONATLAS_BACKGROUND_YELLOW_LINE_BROWN = "background_yellow_line_brown";

    public const string COMMONATLAS_HEADLINE_FLOWER = "headline_flower";

    /// <summary>
    /// "coin_icon" is a different name from "coin", "coin_82x82", "coin_shadow" and the coin_1_03
    /// to coin_3_03 set in this same group. Picking the wrong one still compiles, because every
    /// constant is just a string.
    /// </summary>
    public const string COMMONATLAS_COIN_ICON = "coin_icon";

    public const string COMMONATLAS_ITEM_BACKGROUND_BLUE = "item_background_blue";

    public const string COMMONATLAS_ITEM_BACKGROUND_WHITE_LINE_DARKBROWN = "item_background_white_line_darkbrown";

    public const string COMMONATLAS_STATUSBAR_PINK_LEFT = "statusbar_pink_left";

    public const string COMMONATLAS_STATUSBAR_BLUE_LEFT = "statusbar_blue_left";

    public const string COMMONATLAS_BACKGROUND_YELLOW_LINE_ORANGE = "background_yellow_line_orange";

    public const string COMMONATLAS_BTN_PINK = "btn_pink";

    public const string COMMONATLAS_ITEM_BACKGROUND_YELLOW = "item_background_yellow";

    public const string COMMONATLAS_BACKGROUND_BEIGE = "background_beige";

    public const string COMMONATLAS_HEADLINE_GEAR = "headline_gear";

    public const string COMMONATLAS_STATUSBAR_BLUE_CENTER = "statusbar_blue_center";

    public const string COMMONATLAS_ICON_CLEAR = "icon_clear";

    public const string COMMONATLAS_STATUSBAR_PINK_CENTER = "statusbar_pink_center";

    public const string COMMONATLAS_STATUSBAR_PINK_RIGHT = "statusbar_pink_right";

    public const string COMMONATLAS_TOP_BACKGROUND_BEIGE = "top_background_beige";

    public const string COMMONATLAS_STATUSBAR_BACKGROUND_BROWN = "statusbar_background_brown";

    public const string COMMONATLAS_STATUSBAR_BLUE_RIGHT = "statusbar_blue_right";

    public const string COMMONATLAS_ITEM_BACKGROUND_BEIGE = "item_background_beige";

    public const string COMMONATLAS_BACKGROUND_DARKBROWN_LINE_DARKBROWN02 = "background_darkbrown_line_darkbrown02";

    /// <summary>
    /// The six _on values here pair with plain buttons declared earlier: btn_ok, btn_cancel,
    /// btn_pink, btn_orange, btn_red and btn_green each have one.
    /// </summary>
    public const string COMMONATLAS_BTN_OK_ON = "btn_ok_on";

    public const string COMMONATLAS_BTN_CANCEL_ON = "btn_cancel_on";

    public const string COMMONATLAS_BTN_PINK_ON = "btn_pink_on";

    public const string COMMONATLAS_BTN_ORANGE_ON = "btn_orange_on";

    public const string COMMONATLAS_BTN_RED_ON = "btn_red_on";

    public const string COMMONATLAS_STATUSBAR_CLOSE = "statusbar_close";

    public const string COMMONATLAS_BTN_GREEN_ON = "btn_green_on";

    /// <summary>
    /// The numbered sets in this group are declared out of order and interleaved with each other:
    /// star_3, star_2, star_1; coin_1_03, coin_2_03, coin_3_03; and tsuta_1, tsuta_3, tsuta_2. Each
    /// member is a separate constant, and the class has no lookup, so a caller that chooses by
    /// number has to map the number to a constant itself.
    /// </summary>
    public const string COMMONATLAS_STAR_3 = "star_3";

    public const string COMMONATLAS_COIN_1_03 = "coin_1_03";

    public const string COMMONATLAS_YAJIRUSI = "yajirusi";

    public const string COMMONATLAS_TSUTA_1 = "tsuta_1";

    public const string COMMONATLAS_TSUTA_3 = "tsuta_3";

    public const string COMMONATLAS_STAR_2 = "star_2";

    public const string COMMONATLAS_COIN_2_03 = "coin_2_03";

    public const string COMMONATLAS_TSUTA_2 = "tsuta_2";

    public const string COMMONATLAS_STAR_1 = "star_1";

    public const string COMMONATLAS_COIN_3_03 = "coin_3_03";

    public const string COMMONATLAS_HEART = "heart";

    public const string COMMONATLAS_LIST_BACKGROUND_SKYBLUE = "list_background_skyblue";

    public const string COMMONATLAS_WAKU_HAIIRO = "waku_haiiro";

    public const string COMMONATLAS_BACKGROUND_YELLOW = "background_yellow";

    public const string COMMONATLAS_COIN_82X82 = "coin_82x82";

    /// <summary>
    /// marble_no_outline, marble_shadow and coin_shadow are separate names; nothing in this class
    /// builds them from "marble" or "coin".
    /// </summary>
    public const string COMMONATLAS_MARBLE_NO_OUTLINE = "marble_no_outline";

    public const string COMMONATLAS_MARBLE_SHADOW = "marble_shadow";

    public const string COMMONATLAS_COIN_SHADOW = "coin_shadow";

    public const string COMMONATLAS_URANAI_BACKGROUND_BEIGE_01 = "uranai_background_beige_01";

    public const string COMMONATLAS_URANAI_BACKGROUND_BEIGE_02 = "uranai_background_beige_02";

    public const string COMMONATLAS_BTN_LARRYCARD_1 = "btn_larrycard_1";

    /// <summary>
    /// These character icon names do not match LeftIconType member names letter for letter:
    /// icon_catapira differs from Catapillar, icon_mark differs from Marc, and this group has no
    /// cheshire entry. So an icon name cannot be made by lower-casing an enum name.
    /// </summary>
    public const string ICONATLAS_ICON_CHLOE = "icon_chloe";

    public const string ICONATLAS_ICON_CATAPIRA = "icon_catapira";

    public const string ICONATLAS_ICON_HATTER = "icon_hatter";

    public const string ICONATLAS_ICON_LETTER = "icon_letter";

    public const string ICONATLAS_ICON_SALOME = "icon_salome";

    public const string ICONATLAS_ICON_LEWIS = "icon_lewis";

    public const string ICONATLAS_ICON_ALICE = "icon_alice";

    public const string ICONATLAS_ICON_MARK = "icon_mark";

    /// <summary>
    /// The shop_icon_ values play, food and deco also appear as fukidashi_play, fukidashi_food and
    /// fukidashi_deco in FUKIDASHIATLAS. Those are different strings, and so different sprites.
    /// </summary>
    public const string ICONATLAS_SHOP_ICON_PLAY = "shop_icon_play";

    public const string ICONATLAS_SHOP_ICON_FOOD = "shop_icon_food";

    public const string ICONATLAS_SHOP_ICON_DECO = "shop_icon_deco";

    public const string FRIENDATLAS_BOBBIN_YELLOW = "bobbin_yellow";

    public const string FRIENDATLAS_COMPLETE = "complete";

    public const string FRIENDATLAS_BOBBIN_PINK = "bobbin_pink";

    public const string FRIENDATLAS_BACKGROUND_BLUE_LINE_WHITE = "background_blue_line_white";

    /// <summary>
    /// "background_gearpattern_beige" here and GOFRIENDATLAS's
    /// "friend_background_gearpattern_beige" are distinct strings, even though the words overlap.
    /// </summary>
    public const string FRIENDATLAS_BACKGROUND_GEARPATTERN_BEIGE = "background_gearpattern_beige";

    public const string FRIENDATLAS_SYOUTAI_KAO = "syoutai_kao";

    public const string FRIENDATLAS_BACKGROUND_PURPLE_FLOWER = "background_purple_flower";

    public const string FRIENDATLAS_LETTER_LEFT = "letter_left";

    public const string FRIENDATLAS_LETTER_RIGHT = "letter_right";

    /// <summary>
    /// This value mixes cases, "UI_syotai_bonus_title", while the constant name upper-cases it like
    /// the others, so the name cannot be lower-cased back into the value.
    /// </summary>
    public const string FRIENDATLAS_UI_SYOTAI_BONUS_TITLE = "UI_syotai_bonus_title";

    public const string FRIENDATLAS_BACKGROUND_ORANGE_LINE_WHITE = "background_orange_line_white";

    public const string FRIENDATLAS_BACKGROUND_DEEPPINK_LINE_WHITE = "background_deeppink_line_white";

    public const string FRIENDATLAS_BACKGROUND_GREEN_LINE_WHITE = "background_green_line_white";

    public const string FRIENDATLAS_BACKGROUND_WHITE_LINE_YELLOW = "background_white_line_yellow";

    /// <summary>
    /// FUKIDASHIATLAS values mostly begin with "fukidashi_", but the last three use the spelling
    /// "hukidashi", and their constant names follow that spelling. A search for one spelling
    /// therefore misses the other.
    /// </summary>
    public const string FUKIDASHIATLAS_FUKIDASHI_DECO = "fukidashi_deco";

    public const string FUKIDASHIATLAS_FUKIDASHI_SHOP = "fukidashi_shop";

    public const string FUKIDASHIATLAS_FUKIDASHI_FOOD = "fukidashi_food";

    public const string FUKIDASHIATLAS_FUKIDASHI_THANKYOU = "fukidashi_thankyou";

    public const string FUKIDASHIATLAS_FUKIDASHI_QUEST = "fukidashi_quest";

    public const string FUKIDASHIATLAS_FUKIDASHI_PLAY = "fukidashi_play";

    public const string FUKIDASHIATLAS_FUKIDASHI_CHARACTER = "fukidashi_character";

    public const string FUKIDASHIATLAS_FUKIDASHI_HELLO = "fukidashi_hello";

    public const string FUKIDASHIATLAS_FUKIDASHI_GRADEUP_GRAY = "fukidashi_gradeup_gray";

    public const string FUKIDASHIATLAS_FUKIDASHI_BUS = "fukidashi_bus";

    public const string FUKIDASHIATLAS_FUKIDASHI_TETSUDAU = "fukidashi_tetsudau";

    public const string FUKIDASHIATLAS_FUKIDASHI_GRADEUP_GREEN = "fukidashi_gradeup_green";

    public const string FUKIDASHIATLAS_FUKIDASHI_WATER = "fukidashi_water";

    public const string FUKIDASHIATLAS_HUKIDASHI_TAXI = "hukidashi_taxi";

    public const string FUKIDASHIATLAS_HUKIDASHI = "hukidashi";

    public const string FUKIDASHIATLAS_ICON_HUKIDASHI_REPLACEMENT = "icon_hukidashi_replacement";

    /// <summary>
    /// GOFRIENDATLAS values are separate from FRIENDATLAS values even where the words are the same,
    /// so an entry here cannot stand in for one there.
    /// </summary>
    public const string GOFRIENDATLAS_BACKGROUND_CUBE_WHITE = "background_cube_white";

    public const string GOFRIENDATLAS_HEART_WAKU = "heart_waku";

    public const string GOFRIENDATLAS_FRIEND_S_WAKU = "friend_s_waku";

    public const string GOFRIENDATLAS_TSUGI = "tsugi";

    public const string GOFRIENDATLAS_FRIEND_BACKGROUND_GEARPATTERN_BEIGE = "friend_background_gearpattern_beige";

    public const string GOFRIENDATLAS_BACK = "back";

    /// <summary>
    /// Not every prefix ends in ATLAS: the MAINMENUPARTS, PREMIUMGACHA and STATUSIMAGE groups are
    /// named differently, so a search for "ATLAS_" does not find them.
    /// </summary>
    public const string MAINMENUPARTS_MENU_MAP = "menu_map";

    public const string MAINMENUPARTS_MENU_ITEM = "menu_item";

    public const string MAINMENUPARTS_MENU_SHOP = "menu_shop";

    public const string MAINMENUPARTS_MENU_ARROW_DOWN = "menu_arrow_down";

    public const string MAINMENUPARTS_MENU_ARROW_UP = "menu_arrow_up";

    public const string MAINMENUPARTS_MENU_FRIENDS = "menu_friends";

    public const string MAINMENUPARTS_MENU_SONOTA = "menu_sonota";

    public const string MAPATLAS_BACKGROUND = "background";

    public const string MAPATLAS_MAPICON = "mapicon";

    public const string MAPATLAS_IP5_BACKGROUND = "ip5_background";

    /// <summary>
    /// MISCELLANEOUSATLAS repeats the COMMONATLAS values "coin", "marble" and "heart" and the
    /// STATUSIMAGE value "statusbar_onpu". Its three coin_N_03_mini values are the COMMONATLAS
    /// coin_N_03 names with a _mini suffix.
    /// </summary>
    public const string MISCELLANEOUSATLAS_STONE = "stone";

    public const string MISCELLANEOUSATLAS_BUTTON = "button";

    public const string MISCELLANEOUSATLAS_STATUSBAR_ONPU = "statusbar_onpu";

    public const string MISCELLANEOUSATLAS_ICON_ALICE_MINI = "icon_alice_mini";

    public const string MISCELLANEOUSATLAS_COIN = "coin";

    public const string MISCELLANEOUSATLAS_MARBLE = "marble";

    public const string MISCELLANEOUSATLAS_CARD = "card";

    public const string MISCELLANEOUSATLAS_HEART = "heart";

    public const string MISCELLANEOUSATLAS_BTN_URANAU = "btn_uranau";

    public const string MISCELLANEOUSATLAS_COIN_2_03_MINI = "coin_2_03_mini";

    public const string MISCELLANEOUSATLAS_COIN_1_03_MINI = "coin_1_03_mini";

    public const string MISCELLANEOUSATLAS_COIN_3_03_MINI = "coin_3_03_mini";

    /// <summary>
    /// Five PREMIUMGACHA values are the same strings as SHOPMENUATLAS values:
    /// background_gear_winered, headline_gear_ocher, background_beige_line_ocher,
    /// background_diamondpattern and background_white. The last of these is also
    /// COMMONATLAS_BACKGROUND_WHITE.
    /// </summary>
    public const string PREMIUMGACHA_BACKGROUND_GEAR_WINERED = "background_gear_winered";

    public const string PREMIUMGACHA_HEADLINE_GEAR_OCHER = "headline_gear_ocher";

    public const string PREMIUMGACHA_BACKGROUND_BEIGE_LINE_OCHER = "background_beige_line_ocher";

    /// <summary>
    /// The value keeps its hyphen, "bg_wine-red", while the constant name uses an underscore,
    /// because a hyphen cannot appear in a C# identifier. ornament_gear-pipe below and three
    /// SIDEPANELATLAS values follow the same rule.
    /// </summary>
    public const string PREMIUMGACHA_BG_WINE_RED = "bg_wine-red";

    public const string PREMIUMGACHA_ORNAMENT_GEAR_PIPE = "ornament_gear-pipe";

    public const string PREMIUMGACHA_BACKGROUND_DIAMONDPATTERN = "background_diamondpattern";

    public const string PREMIUMGACHA_STAR_HINT = "star_hint";

    public const string PREMIUMGACHA_ICON_TOUCH = "icon_touch";

    /// <summary>
    /// "yajirusi" is also the value of COMMONATLAS_YAJIRUSI. The next constant adds a _reverse
    /// suffix, and STATUSIMAGE uses the different spelling "menu_yazirushi".
    /// </summary>
    public const string PREMIUMGACHA_YAJIRUSI = "yajirusi";

    public const string PREMIUMGACHA_YAJIRUSI_REVERSE = "yajirusi_reverse";

    public const string PREMIUMGACHA_COMBO_CLOUD = "combo_cloud";

    public const string PREMIUMGACHA_COMBO_CHARACTER = "combo_character";

    public const string PREMIUMGACHA_BACKGROUND_WHITE = "background_white";

    public const string PREMIUMGACHA_BTN_HINT_02 = "btn_hint_02";

    public const string PREMIUMGACHA_BTN_HINT_01 = "btn_hint_01";

    /// <summary>
    /// This group names both button states explicitly with _on and _off, whereas COMMONATLAS and
    /// SHOPMENUATLAS pair a plain name with an _on one.
    /// </summary>
    public const string PREMIUMGACHA_BTN_GATCHA_ON = "btn_gatcha_on";

    public const string PREMIUMGACHA_BTN_GATCHA_OFF = "btn_gatcha_off";

    public const string PREMIUMGACHA_BNR_TOUCH = "bnr_touch";

    /// <summary>
    /// PROGRESSBARATLAS holds only these two sprites, and "background" is the third constant with
    /// that plain value.
    /// </summary>
    public const string PROGRESSBARATLAS_BACKGROUND = "background";

    public const string PROGRESSBARATLAS_FOREGROUND = "foreground";

    /// <summary>
    /// Each of the six SHOPMENUATLAS tabs has a plain and an _on name, but the pairs follow no
    /// fixed order. tab_coin pairs with tab_coin_on near the end of the group, tab_deco_on comes
    /// before tab_deco, and tab_gatcha and tab_gatcha_on are declared last.
    /// </summary>
    public const string SHOPMENUATLAS_TAB_COIN = "tab_coin";

    public const string SHOPMENUATLAS_BACKGROUND_PINK_FORSHOP = "background_pink_forshop";

    public const string SHOPMENUATLAS_TAB_DECO_ON = "tab_deco_on";

    public const string SHOPMENUATLAS_TAB_DECO = "tab_deco";

    public const string SHOPMENUATLAS_TAB_SHOP_ON = "tab_shop_on";

    public const string SHOPMENUATLAS_TAB_HOUSE = "tab_house";

    public const string SHOPMENUATLAS_BACKGROUND_GEAR_BROWN = "background_gear_brown";

    public const string SHOPMENUATLAS_BACKGROUND_GEAR_PINK = "background_gear_pink";

    public const string SHOPMENUATLAS_TAB_SHOP = "tab_shop";

    public const string SHOPMENUATLAS_BACKGROUND_WHITE_FORSHOP = "background_white_forshop";

    public const string SHOPMENUATLAS_TAB_MARBLE_ON = "tab_marble_on";

    public const string SHOPMENUATLAS_TAB_MARBLE = "tab_marble";

    public const string SHOPMENUATLAS_TAB_HOUSE_ON = "tab_house_on";

    public const string SHOPMENUATLAS_TAB_COIN_ON = "tab_coin_on";

    public const string SHOPMENUATLAS_SHOP_OBI = "shop_obi";

    /// <summary>
    /// marble_purple, marble_green and coin_aqua each have a matching _ribon variant as a separate
    /// constant.
    /// </summary>
    public const string SHOPMENUATLAS_MARBLE_PURPLE = "marble_purple";

    public const string SHOPMENUATLAS_SHOP_SYASEN = "shop_syasen";

    public const string SHOPMENUATLAS_MARBLE_PURPLE_RIBON = "marble_purple_ribon";

    public const string SHOPMENUATLAS_MARBLE_GREEN_RIBON = "marble_green_ribon";

    public const string SHOPMENUATLAS_MARBLE_GREEN = "marble_green";

    public const string SHOPMENUATLAS_COIN_AQUA = "coin_aqua";

    public const string SHOPMENUATLAS_COIN_AQUA_RIBON = "coin_aqua_ribon";

    public const string SHOPMENUATLAS_BACKGROUND_WHITE = "background_white";

    public const string SHOPMENUATLAS_HEADLINE_GEAR_OCHER = "headline_gear_ocher";

    public const string SHOPMENUATLAS_BACKGROUND_DIAMONDPATTERN = "background_diamondpattern";

    public const string SHOPMENUATLAS_BACKGROUND_GEAR_WINERED = "background_gear_winered";

    public const string SHOPMENUATLAS_BACKGROUND_BEIGE_LINE_OCHER = "background_beige_line_ocher";

    public const string SHOPMENUATLAS_SHOP_COIN = "shop_coin";

    public const string SHOPMENUATLAS_SHOP_STONE = "shop_stone";

    public const string SHOPMENUATLAS_TAB_GATCHA = "tab_gatcha";

    public const string SHOPMENUATLAS_TAB_GATCHA_ON = "tab_gatcha_on";

    /// <summary>
    /// "icon_clover" is also the value of SIDEPANELATLAS_ICON_CLOVER, and SIDEPANELATLAS adds a
    /// separate icon_clover_small.
    /// </summary>
    public const string SHOPMENUATLAS_ICON_CLOVER = "icon_clover";

    public const string SHOPMENUATLAS_BG_SHOP = "bg_shop";

    public const string SHOPMENUATLAS_ICON_SHOP_NEW = "icon_shop_new";

    /// <summary>
    /// The SIDEPANELATLAS buttons move, sell and change each have an _on variant declared near
    /// them, while btn_wood has no _on name in this class.
    /// </summary>
    public const string SIDEPANELATLAS_STATUSBAR_CHARACTER_BACKGROUND = "statusbar_character_background";

    public const string SIDEPANELATLAS_BTN_MOVE_ON = "btn_move_on";

    public const string SIDEPANELATLAS_BTN_SELL_ON = "btn_sell_on";

    public const string SIDEPANELATLAS_BTN_MOVE = "btn_move";

    public const string SIDEPANELATLAS_BTN_SELL = "btn_sell";

    public const string SIDEPANELATLAS_BTN_CHANGE_ON = "btn_change_on";

    public const string SIDEPANELATLAS_BTN_CHANGE = "btn_change";

    public const string SIDEPANELATLAS_BTN_WOOD = "btn_wood";

    public const string SIDEPANELATLAS_SIDEPANEL_STRENGTH = "sidepanel_strength";

    public const string SIDEPANELATLAS_COINUP = "coinup";

    public const string SIDEPANELATLAS_STAR_OFF = "star_off";

    public const string SIDEPANELATLAS_ICON_STAR = "icon_star";

    public const string SIDEPANELATLAS_GAUGE_FEEL = "gauge_feel";

    /// <summary>
    /// Like "bg_wine-red", the values "gauge_character-level", "icon_coin-sack" and
    /// "icon_coin-sack_off" keep their hyphens, and the constant names use underscores in their
    /// place.
    /// </summary>
    public const string SIDEPANELATLAS_GAUGE_CHARACTER_LEVEL = "gauge_character-level";

    public const string SIDEPANELATLAS_PANEL_ARROW = "panel_arrow";

    public const string SIDEPANELATLAS_SIDEPANEL_COIN = "sidepanel_coin";

    public const string SIDEPANELATLAS_ICON_CLOVER = "icon_clover";

    public const string SIDEPANELATLAS_ICON_COIN_SACK = "icon_coin-sack";

    public const string SIDEPANELATLAS_ICON_COIN_SACK_OFF = "icon_coin-sack_off";

    public const string SIDEPANELATLAS_ICON_CLOVER_SMALL = "icon_clover_small";

    /// <summary>
    /// STARTINGPANELATLAS values carry numeric suffixes such as _02_01 and _10_01 as part of the
    /// sprite name, and the constant names repeat them unchanged.
    /// </summary>
    public const string STARTINGPANELATLAS_YANEURA_NEWS = "yaneura_news";

    public const string STARTINGPANELATLAS_START_ASOBU_02_01 = "start_asobu_02_01";

    public const string STARTINGPANELATLAS_START_OSHIRASE_02_01 = "start_oshirase_02_01";

    public const string STARTINGPANELATLAS_START_MESSAGE_02_01 = "start_message_02_01";

    public const string STARTINGPANELATLAS_TOMODATI_SYOTAI_02_01 = "tomodati_syotai_02_01";

    public const string STARTINGPANELATLAS_START_SETTEI_10_01 = "start_settei_10_01";

    public const string STARTINGPANELATLAS_BACKGROUND_DARKBLUE_LINE_ORANGE = "background_darkblue_line_orange";

    public const string STARTINGPANELATLAS_BACKGROUND_WINERED_LINE_ORANGE = "background_winered_line_orange";

    public const string STARTINGPANELATLAS_BACKGROUND_PINK_LINE_RED = "background_pink_line_red";

    public const string STARTINGPANELATLAS_ICON_BATCH = "icon_batch";

    public const string STARTINGPANELATLAS_SET_BACK = "set_back";

    public const string STARTINGPANELATLAS_SET_HAGURUMA_LEFT = "set_haguruma_left";

    public const string STARTINGPANELATLAS_SET_HAGURUMA_RIGHT = "set_haguruma_right";

    /// <summary>
    /// check_2 is declared before check_1, and the two are independent constants.
    /// </summary>
    public const string STARTINGPANELATLAS_CHECK_2 = "check_2";

    public const string STARTINGPANELATLAS_CHECK_1 = "check_1";

    /// <summary>
    /// STATUSIMAGE is the last group, and "statusbar_onpu" here is the same string as
    /// MISCELLANEOUSATLAS_STATUSBAR_ONPU.
    /// </summary>
    public const string STATUSIMAGE_STATUSBAR_ONPU = "statusbar_onpu";

    public const string STATUSIMAGE_STATUSBAR_COIN = "statusbar_coin";

    public const string STATUSIMAGE_STATUSBAR_CARNIVAL = "statusbar_carnival";

    public const string STATUSIMAGE_MENU_YAZIRUSHI = "menu_yazirushi";

    public const string STATUSIMAGE_STATUSBAR_LEVEL = "statusbar_level";

    public const string STATUSIMAGE_STATUSBAR_BACKGROUND_02 = "statusbar_background_02";

    public const string STATUSIMAGE_STATUSBAR_MARBLE = "statusbar_marble";

    public const string STATUSIMAGE_HAGURUMA01 = "haguruma01";

    /// <summary>
    /// gauge_level, gauge_onpu and gauge_clover are three separate names; gauge_clover is declared
    /// at the very end of the class.
    /// </summary>
    public const string STATUSIMAGE_GAUGE_LEVEL = "gauge_level";

    public const string STATUSIMAGE_GAUGE_ONPU = "gauge_onpu";

    public const string STATUSIMAGE_HAGURUMA02 = "haguruma02";

    public const string STATUSIMAGE_MENU_YAZIRUSHI_UP = "menu_yazirushi_up";

    public const string STATUSIMAGE_FLASH = "flash";

    public const string STATUSIMAGE_STATUSBAR_ROLL = "statusbar_roll";

    public const string STATUSIMAGE_STATUSBAR_BACKGROUND_3 = "statusbar_background_3";

    public const string STATUSIMAGE_STATUSBAR_BUTTON = "statusbar_button";

    public const string STATUSIMAGE_STATUSBAR_STONE = "statusbar_stone";

    public const string STATUSIMAGE_GAUGE_CLOVER = "gauge_clover";
}
