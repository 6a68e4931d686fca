/*
 * Connects Unity code to a Java class in the Android plugin. Awake keeps this object alive across
 * scenes, registers it as the plugin's controller and binds the Java class that every static
 * wrapper here calls. Nearly every method forwards its arguments unchanged to a same-named static
 * Java method through AndroidJavaClass.CallStatic and returns the result. Java-side objects such
 * as achievements, coins, coin histories and profiles are referred to by int numbers. Asynchronous
 * requests also carry a handlerNum, and object numbers queued in sReleaseObjectList are released
 * in batches on the next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 휴대폰에서 작동하는 컨트롤러
/// </summary>
public partial class HSPUnityPluginController : MonoBehaviour {
    /// <summary>
    /// Bound in Awake and shared by every static wrapper below. It stays null until some instance
    /// has run Awake, so any wrapper called earlier throws a NullReferenceException.
    /// </summary>
    private static AndroidJavaClass _activityClass;
    /// <summary>
    /// The listener lists are static, so registrations belong to the process and not to one
    /// controller instance. They survive scene loads and the replacement of the controller. The
    /// shown code only creates them.
    /// </summary>
    public static List<HSPCore.HSPAfterLoginListener>           sReceiveAfterLoginListenerSet               = new List<HSPCore.HSPAfterLoginListener>();
    public static List<HSPCore.HSPAfterLogoutListener>          sReceiveAfterLogoutListenerSet              = new List<HSPCore.HSPAfterLogoutListener>();
    public static List<HSPCore.HSPAfterResetAccountListener>    sReceiveAfterResetAccountListenerSet        = new List<HSPCore.HSPAfterResetAccountListener>();
    public static List<HSPCore.HSPAfterMappingToAccountListener>    sReceiveAfterMappingToAccountListenerSet        = new List<HSPCore.HSPAfterMappingToAccountListener>();
    public static List<HSPCore.HSPBeforeLoginListener>          sReceiveBeforeLoginListenerSet              = new List<HSPCore.HSPBeforeLoginListener>();
    public static List<HSPCore.HSPBeforeLogoutListener>         sReceiveBeforeLogoutListenerSet             = new List<HSPCore.HSPBeforeLogoutListener>();
    public static List<HSPCore.HSPBeforeResetAccountListener>   sReceiveBeforeResetAccountListenerSet       = new List<HSPCore.HSPBeforeResetAccountListener>();
    public static List<HSPCore.HSPBeforeMappingToAccountListener>   sReceiveBeforeMappingToAccountListenerSet       = new List<HSPCore.HSPBeforeMappingToAccountListener>();
    public static List<HSPMessage.HSPReceiveMessageListener>    sReceiveMessageListenerSet                  = new List<HSPMessage.HSPReceiveMessageListener>();
    public static List<HSPMessage.HSPReceivePacketListener>     sReceivePacketListenerSet                   = new List<HSPMessage.HSPReceivePacketListener>();
    public static List<HSPMessage.HSPReceivePushNotificationListener>   sReceivePushNotificationListenerSet = new List<HSPMessage.HSPReceivePushNotificationListener>();
    public static List<HSPMyProfile.HSPChangeMyProfileListener> sChangeMyProfileListenerSet                 = new List<HSPMyProfile.HSPChangeMyProfileListener>();
    public static List<HSPUiLauncher.HSPUiEventListener>        sUiEventListnerSet                          = new List<HSPUiLauncher.HSPUiEventListener>();

    /// <summary>
    /// Object numbers waiting to be released on the Java side. Update drains this list while
    /// holding a lock on the list itself, so code that adds numbers needs the same lock for an add
    /// not to overlap a drain.
    /// </summary>
    public static List<int> sReleaseObjectList = new List<int>();
    /// <summary>
    /// A static map from int keys to arbitrary objects, shared by the whole class.
    /// </summary>
    public static Dictionary<int, object> sHandlerMap = new Dictionary<int, object>();
    /// <summary>
    /// Backing counter for getHandlerNum. It starts at 0, so the first number handed out is 0.
    /// </summary>
    public static int sHandlerNum = 0;

    /// <summary>
    /// 프로필 이미지를 가져오는 URL 정보를 반환하다.
    /// </summary>
    /// <param name="memberNo">프로필 정보를 가져올 대상 memberNo</param>
    /// <param name="isThumbnail">섬네일 정보 여부</param>
    /// <returns>프로필 이미지를 가져올 URL</returns>
    public static String GetProfileImageURL(Int64 memberNo, Boolean isThumbnail) {
        // The URL puts the target memberNo in the path and the logged-in member's number in
        // userNo. For example, photo server "S", memberNo 42, isThumbnail true and own member 7
        // give "S/hsp1_1/profiles/42/slots/1/photo?thumbnail=true&userNo=7".
        HSPUnityPlugin.Log("GetProfileImageURL : " + isThumbnail);
        HSPServiceProperties backendServiceProperties = HSPCore.GetInstance().GetServiceProperties();
        if (backendServiceProperties != null) {
            return string.Format("{0}/hsp1_1/profiles/{1}/slots/1/photo?thumbnail={2}&userNo={3}",
                                backendServiceProperties.GetServerAddress(HSPServiceProperties.HSPServerName.HSP_SERVERNAME_PHOTO),
                                memberNo,
                                isThumbnail ? "true" : "false",
                                HSPCore.GetInstance().GetMemberNo());
        }
        // Returned when the service properties are not available, so callers must handle a null
        // URL.
        return null;
    }

    /// <summary>
    /// The post-increment returns the current value and then advances, so successive calls yield 0,
    /// 1, 2 and so on. Under C#'s default unchecked arithmetic the counter wraps to a negative
    /// value after int.MaxValue.
    /// </summary>
    public static int getHandlerNum() {
        return sHandlerNum ++;
    }

    /// <summary>
    /// 안드로이드 시작 시 처리되는 이벤트 핸들러 함수
    /// UnityPlayer의 gameObject를 초기화를 처리
    /// </summary>
    public void Awake() {
        // Keeps this object, and so the per-frame release drain in Update, alive when scenes
        // change.
        DontDestroyOnLoad(gameObject);
        // Later Awake calls overwrite this reference, so the most recently woken controller
        // becomes the registered one.
        HSPUnityPlugin.instance.controller = this;
        // The string must match the fully qualified Java class name exactly. Every CallStatic
        // below resolves its method by name on this class at run time, so a mismatch appears only
        // when that call fails.
        _activityClass = new AndroidJavaClass("com.drametor.hsp.unityPlugin.HSPUnityPluginActivity");
    }

    void OnDestroy() {
        // The reference is cleared only when it still points to this instance. A duplicate
        // controller being destroyed therefore does not unregister a newer controller that took
        // over in its own Awake.
        if (HSPUnityPlugin.instance.controller == this) { 
            HSPUnityPlugin.instance.controller = null;
        }
    }

    void OnApplicationQuit() {}

    /// <summary>
    /// Runs once per frame on Unity's main thread. It turns any queued release requests into Java
    /// calls made from that thread.
    /// </summary>
    void Update() {
        lock (sReleaseObjectList) {
        for(int i=0; i < sReleaseObjectList.Count; i++) {
            int objectNum = sReleaseObjectList[i];
            hsp_global_releaseObject(objectNum);
        }
        // Clearing inside the same lock as the loop means no number can be added between the last
        // release and the clear and then be dropped unreleased.
        sReleaseObjectList.Clear();
        }
    }

    /// <summary>
    /// Update uses this for each queued number, and it can also be called directly to release an
    /// object at once.
    /// </summary>
    public static void hsp_global_releaseObject(int objectNum){
        _activityClass.CallStatic("hsp_global_releaseObject" , objectNum);
    }

    public static void hsp_test_resetAccount(){
        _activityClass.CallStatic("hsp_test_resetAccount");
    }

    public static void hsp_test_stringTest(String test){
        _activityClass.CallStatic("hsp_test_stringTest" , "asdf");
    }

    /* Achievement */
    public static String hsp_achievement_toString(int achievementNum){

        // Each achievement accessor takes the number of a Java-side achievement object and reads
        // one property of it through a matching Java static method. No value is cached on the C#
        // side, so every call crosses into Java again.
        return _activityClass.CallStatic<String>("hsp_achievement_toString",achievementNum);
    }

    public static String hsp_achievement_getAchievementID(int achievementNum){

        return _activityClass.CallStatic<String>("hsp_achievement_getAchievementID",achievementNum);
    }

    public static String hsp_achievement_getTitle(int achievementNum){

        return _activityClass.CallStatic<String>("hsp_achievement_getTitle",achievementNum);
    }

    public static String hsp_achievement_getDetail(int achievementNum){

        return _activityClass.CallStatic<String>("hsp_achievement_getDetail",achievementNum);
    }

    public static int hsp_achievement_getScore(int achievementNum){

        // The score comes back as a Java int, so the Java method must return int and not long for
        // CallStatic<int> to match.
        return _activityClass.CallStatic<int>("hsp_achievement_getScore",achievementNum);
    }

    public static String hsp_achievement_getAchievedIconURL(int achievementNum){

        return _activityClass.CallStatic<String>("hsp_achievement_getAchievedIconURL",achievementNum);
    }

    public static String hsp_achievement_getUnachievedIconURL(int achievementNum){

        return _activityClass.CallStatic<String>("hsp_achievement_getUnachievedIconURL",achievementNum);
    }

    public static bool hsp_achievement_isAchieved(int achievementNum){

        return _activityClass.CallStatic<bool>("hsp_achievement_isAchieved",achievementNum);
    }

    /// <summary>
    /// Nothing is returned here. The gameNo, memberNo and handlerNum are passed through with the
    /// request, and memberNo is Int64, so the Java side must take a long in that position.
    /// </summary>
    public static void hsp_achievement_loadAchievements(int gameNo, Int64 memberNo, int handlerNum){

        _activityClass.CallStatic("hsp_achievement_loadAchievements" , gameNo , memberNo ,handlerNum );
    }


    public static void hsp_achievement_loadAchievedInfo(int gameNo, Int64 memberNo, int handlerNum){

        _activityClass.CallStatic("hsp_achievement_loadAchievedInfo" , gameNo , memberNo ,handlerNum );
    }


    /// <summary>
    /// Reports by achievement ID string, not by achievement object number.
    /// </summary>
    public static void hsp_achievement_reportAchievement(String achievementID ,int handlerNum){
        
        _activityClass.CallStatic("hsp_achievement_reportAchievement" , achievementID, handlerNum);
    }



    /* BIP */
    public static void hsp_bip_reportGameMetaInfo(String type, String[] keys, String[] values, int handlerNum){
        // The keys and values are passed as two separate arrays without any check here that their
        // lengths match.
        _activityClass.CallStatic("hsp_bip_reportGameMetaInfo" , type , keys , values , handlerNum);
    }

    public static void hsp_bip_reportInflowStep(int step , int handlerNum){
        _activityClass.CallStatic("hsp_bip_reportInflowStep" , step , handlerNum);
    }

    public static void hsp_bip_reportConnectedInfo(int handlerNum){
        _activityClass.CallStatic("hsp_bip_reportConnectedInfo" , handlerNum);
    }

    /// <summary>
    /// The Nelo log level is passed as a plain int, so the meaning of each value is defined on the
    /// Java side.
    /// </summary>
    public static void hsp_bip_reportNeloStabilityIndex(int neloLogLevel, String stabilityCode, String errorCode){
        _activityClass.CallStatic("hsp_bip_reportNeloStabilityIndex" , neloLogLevel, stabilityCode, errorCode);
    }

    public static void hsp_bip_reportNeloLogMessage(int neloLogLevel, String message){
        _activityClass.CallStatic("hsp_bip_reportNeloLogMessage" , neloLogLevel , message);
    }

    /// <summary>
    /// The five arguments keep the order level, stabilityCode, message, errorCode, location. The
    /// Java method must take them in that order because CallStatic matches by position.
    /// </summary>
    public static void hsp_bip_reportNeloLog(int neloLogLevel, String stabilityCode, String message, String errorCode , String location){
        _activityClass.CallStatic("hsp_bip_reportNeloLog" , neloLogLevel , stabilityCode ,message ,errorCode , location);
    }

    /* CGP */
    public static bool hsp_cgp_checkPromotion(int handlerNum){
        // Returns a bool at once and also hands over a handler number, unlike the other promotion
        // calls, which take no handler.
        return _activityClass.CallStatic<bool>("hsp_cgp_checkPromotion" , handlerNum);
    }

    /// <summary>
    /// Returns a bare int. No wrapping or conversion into a promotion object happens on this side.
    /// </summary>
    public static int hsp_cgp_getPromotionInfo(){
        return _activityClass.CallStatic<int>("hsp_cgp_getPromotionInfo");
    }

    public static bool hsp_cgp_launchPromotion(){
        return _activityClass.CallStatic<bool>("hsp_cgp_launchPromotion");
    }

    public static bool hsp_cgp_completePromotion(){
        return _activityClass.CallStatic<bool>("hsp_cgp_completePromotion");
    }

    public static bool hsp_cgp_completeInstallPromotion(){
        return _activityClass.CallStatic<bool>("hsp_cgp_completeInstallPromotion");
    }

    /// <summary>
    /// The value is sent as Int64, so the Java signature needs a long in that position.
    /// </summary>
    public static void hsp_cgp_sendCustomData(String key, Int64 value, int handlerNum){
        _activityClass.CallStatic("hsp_cgp_sendCustomData" , key ,value ,handlerNum);
    }

    /* Configuration */
    public static bool hsp_configuration_isEnforcedDeviceLogin(){
        // The configuration getters each read one setting straight from Java on every call. None
        // of them keeps a local copy, so values set through the setters below are visible
        // immediately.
        return _activityClass.CallStatic<bool>("hsp_configuration_isEnforcedDeviceLogin");
    }

    public static bool hsp_configuration_isRealLaunchingZone(){
        return _activityClass.CallStatic<bool>("hsp_configuration_isRealLaunchingZone");
    }

    /// <summary>
    /// Intervals and timeouts are exchanged as Int64. Their unit is decided on the Java side.
    /// </summary>
    public static Int64 hsp_configuration_getHeartBeatTimeInterval(){
        return _activityClass.CallStatic<Int64>("hsp_configuration_getHeartBeatTimeInterval");
    }

    /// <summary>
    /// Reads a free-form configuration entry by key. What comes back for an unknown key depends on
    /// the Java side.
    /// </summary>
    public static String hsp_configuration_getConfigurationItem(string key){
        return _activityClass.CallStatic<String>("hsp_configuration_getConfigurationItem",key);
    }

    public static String hsp_configuration_getLaunchingZone(){
        return _activityClass.CallStatic<String>("hsp_configuration_getLaunchingZone");
    }

    public static String hsp_configuration_getAddressLaunching(){
        return _activityClass.CallStatic<String>("hsp_configuration_getAddressLaunching");
    }

    public static Int64 hsp_configuration_getLncRefreshTimeInterval(){
        return _activityClass.CallStatic<Int64>("hsp_configuration_getLncRefreshTimeInterval");
    }

    public static String hsp_configuration_getDebugLevel(){
        return _activityClass.CallStatic<String>("hsp_configuration_getDebugLevel");
    }

    public static String hsp_configuration_getLocale(){
        return _activityClass.CallStatic<String>("hsp_configuration_getLocale");
    }

    public static String hsp_configuration_getMarketCode(){
        return _activityClass.CallStatic<String>("hsp_configuration_getMarketCode");
    }

    public static Int64 hsp_configuration_getTimeoutTCP(){
        return _activityClass.CallStatic<Int64>("hsp_configuration_getTimeoutTCP");
    }

    public static Int64 hsp_configuration_getTimeoutHTTP(){
        return _activityClass.CallStatic<Int64>("hsp_configuration_getTimeoutHTTP");
    }

    public static bool hsp_configuration_isShowUiWelcomeMessage(){
        return _activityClass.CallStatic<bool>("hsp_configuration_isShowUiWelcomeMessage");
    }

    public static bool hsp_configuration_isShowUiVersionCheck(){
        return _activityClass.CallStatic<bool>("hsp_configuration_isShowUiVersionCheck");
    }

    public static bool hsp_configuration_isShowUiMaintenance(){
        return _activityClass.CallStatic<bool>("hsp_configuration_isShowUiMaintenance");
    }

    public static bool hsp_configuration_isUsePush(){
        return _activityClass.CallStatic<bool>("hsp_configuration_isUsePush");
    }

    public static bool hsp_configuration_isResendFailedData(){
        return _activityClass.CallStatic<bool>("hsp_configuration_isResendFailedData");
    }

    /// <summary>
    /// The setters forward one value each. The C# side does no validation, so ranges and null
    /// handling are left to Java.
    /// </summary>
    public static void hsp_configuration_setEnforcedDeviceLogin(bool enforcedDeviceLogin){
        _activityClass.CallStatic("hsp_configuration_setEnforcedDeviceLogin" , enforcedDeviceLogin);
    }

    public static void hsp_configuration_setHeartBeatTimeInterval(Int64 time){
        _activityClass.CallStatic("hsp_configuration_setHeartBeatTimeInterval" , time);
    }

    public static void hsp_configuration_setConfigurationItem(string key , string val){
        _activityClass.CallStatic("hsp_configuration_setConfigurationItem" , key, val);
    }

    public static void hsp_configuration_setLaunchingZone(string launchingZone){
        _activityClass.CallStatic("hsp_configuration_setLaunchingZone" , launchingZone);
    }

    public static void hsp_configuration_setAddressLaunching(string addressLaunching){
        _activityClass.CallStatic("hsp_configuration_setAddressLaunching" , addressLaunching);
    }

    public static void hsp_configuration_setLncRefreshTimeInterval(Int64 lncRefreshTimeInterval){
        _activityClass.CallStatic("hsp_configuration_setLncRefreshTimeInterval" ,  lncRefreshTimeInterval);
    }

    public static void hsp_configuration_setDebugLevel(string debugLevel){
        _activityClass.CallStatic("hsp_configuration_setDebugLevel" , debugLevel);
    }

    public static void hsp_configuration_setLocale(string locale){
        _activityClass.CallStatic("hsp_configuration_setLocale" , locale);
    }

    public static void hsp_configuration_setMarketCode(string marketCode){
        _activityClass.CallStatic("hsp_configuration_setMarketCode" , marketCode);
    }

    /// <summary>
    /// A store ID can be set here, but this class has no matching getter.
    /// </summary>
    public static void hsp_configuration_setStoreId(string storeId){
        _activityClass.CallStatic("hsp_configuration_setStoreId" , storeId);
    }

    public static void hsp_configuration_setTimeoutTCP(Int64 timeoutTCP){
        _activityClass.CallStatic("hsp_configuration_setTimeoutTCP" , timeoutTCP);
    }

    public static void hsp_configuration_setTimeoutHTTP(Int64 timeoutHTTP){
        _activityClass.CallStatic("hsp_configuration_setTimeoutHTTP" , timeoutHTTP);
    }

    /// <summary>
    /// The Java method name here is setUiWelcomeMessage, without the "Show" used by the
    /// neighbouring setters. The string must keep this exact spelling.
    /// </summary>
    public static void hsp_configuration_setUiWelcomeMessage(bool isShowUiWelcomeMessage){
        _activityClass.CallStatic("hsp_configuration_setUiWelcomeMessage" , isShowUiWelcomeMessage);
    }

    public static void hsp_configuration_setShowUiVersionCheck(bool isShowUiVersionCheck){
        _activityClass.CallStatic("hsp_configuration_setShowUiVersionCheck" , isShowUiVersionCheck);
    }

    public static void hsp_configuration_setShowUiMaintenance(bool isShowUiMaintenance){
        _activityClass.CallStatic("hsp_configuration_setShowUiMaintenance" , isShowUiMaintenance);
    }

    public static void hsp_configuration_setUsePush(bool isUsePush){
        _activityClass.CallStatic("hsp_configuration_setUsePush" , isUsePush);
    }

    public static void hsp_configuration_setResendFailedData(bool isResendFailedData){
        _activityClass.CallStatic("hsp_configuration_setResendFailedData" , isResendFailedData);
    }

    /* Coin */

    public static String hsp_coin_toString(int coinNum){
        // Each coin wrapper works on a coin object number returned by one of the create calls
        // below.
        return _activityClass.CallStatic<String>("hsp_coin_toString",coinNum);
    }

    /// <summary>
    /// Coin fields arrive as three pairs of key and value arrays grouped by value type: string, int
    /// and long. The returned int is the number of the new Java-side coin object.
    /// </summary>
    public static int hsp_coin_createCoinInstance(String[]stringKeys ,String[]stringValues , String[]intKeys ,int[]intValues ,String[]longKeys ,Int64[] longValues){
        return _activityClass.CallStatic<int>("hsp_coin_createCoinInstance",stringKeys, stringValues, intKeys , intValues, longKeys , longValues);   
    }

    /// <summary>
    /// The data map comes back as a single String and not as a structured map.
    /// </summary>
    public static String hsp_coin_getCoinDataMap(int coinNum) {
        return _activityClass.CallStatic<String>("hsp_coin_getCoinDataMap", coinNum);
    }

    public static int hsp_coin_createAddCoin(int key, String coinTypeCode, Int64 amount, String memo) {
        // The Java method called is "hsp_coin_cac", not a name matching this method. Renaming the
        // C# method must not change this string.
        return _activityClass.CallStatic<int>("hsp_coin_cac", key, coinTypeCode ,amount, memo);
    }

    public static int hsp_coin_createRemoveCoin(String coinTypeCode, String itemTypeCode, Int64 amount, String memo) {
        return _activityClass.CallStatic<int>("hsp_coin_createRemoveCoin", coinTypeCode ,itemTypeCode, amount , memo);
    }

    public static int hsp_coin_createSendCoin(Int64 receiveMemberNo, String coinTypeCode, Int64 amount, String memo) {
        return _activityClass.CallStatic<int>("hsp_coin_createSendCoin", receiveMemberNo , coinTypeCode ,amount ,memo);
    }

    /// <summary>
    /// Takes a coin number from one of the create methods and submits it. The result is tied to the
    /// request through handlerNum.
    /// </summary>
    public static void hsp_coin_requestCoinAction(int coinNum, int handlerNum) {
        _activityClass.CallStatic("hsp_coin_requestCoinAction" , coinNum , handlerNum);
    }

    public static void hsp_coin_resetCoin(String coinTypeCode, int handlerNum) {
        _activityClass.CallStatic("hsp_coin_resetCoin" ,coinTypeCode , handlerNum);
    }

    public static void hsp_coin_migrateCoin(String coinTypeCode, Int64 balance, int handlerNum) {
        _activityClass.CallStatic("hsp_coin_migrateCoin" ,coinTypeCode , balance , handlerNum);
    }

    public static void hsp_coin_queryCoinBalance(String coinTypeCode, int handlerNum) {
        _activityClass.CallStatic("hsp_coin_queryCoinBalance" ,coinTypeCode , handlerNum);
    }

    public static void hsp_coin_queryCachedCoinBalance(String coinTypeCode, int handlerNum) {
        _activityClass.CallStatic("hsp_coin_queryCachedCoinBalance" ,coinTypeCode , handlerNum);
    }

    /// <summary>
    /// History is paged by sequenceOffset and count. historyTypeCode is an int whose values are
    /// defined on the Java side.
    /// </summary>
    public static void hsp_coin_queryCoinHistory(String coinTypeCode, int historyTypeCode, Int64 sequenceOffset, int count, int handlerNum) {
        _activityClass.CallStatic("hsp_coin_queryCoinHistory" ,coinTypeCode ,historyTypeCode , sequenceOffset , count, handlerNum);
    }

    /* CoinHistory */
    public static String hsp_coinHistory_toString(int coinHistoryNum){
        // The coin history accessors mirror the achievement ones. Each takes a history object
        // number and fetches one field from Java per call.
        return _activityClass.CallStatic<String>("hsp_coinHistory_toString",coinHistoryNum);
    }

    public static Int64 hsp_coinHistory_getSequence(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getSequence",coinHistoryNum);
    }

    public static String hsp_coinHistory_getCheckSum(int coinHistoryNum){
        return _activityClass.CallStatic<String>("hsp_coinHistory_getCheckSum",coinHistoryNum);
    }

    public static int hsp_coinHistory_getGameNo(int coinHistoryNum){
        return _activityClass.CallStatic<int>("hsp_coinHistory_getGameNo",coinHistoryNum);
    }

    public static Int64 hsp_coinHistory_getMemberNo(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getMemberNo",coinHistoryNum);
    }

    public static String hsp_coinHistory_getCoinTypeCode(int coinHistoryNum){
        return _activityClass.CallStatic<String>("hsp_coinHistory_getCoinTypeCode",coinHistoryNum);
    }

    public static String hsp_coinHistory_getItemTypeCode(int coinHistoryNum){
        return _activityClass.CallStatic<String>("hsp_coinHistory_getItemTypeCode",coinHistoryNum);
    }

    public static Int64 hsp_coinHistory_getAmount(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getAmount",coinHistoryNum);
    }

    public static Int64 hsp_coinHistory_getTotalCoinBalance(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getTotalCoinBalance",coinHistoryNum);
    }

    public static Int64 hsp_coinHistory_getSenderMemberNo(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getSenderMemberNo",coinHistoryNum);
    }

    public static String hsp_coinHistory_getCountryCode(int coinHistoryNum){
        return _activityClass.CallStatic<String>("hsp_coinHistory_getCountryCode",coinHistoryNum);
    }

    public static int hsp_coinHistory_getReasonTypeCode(int coinHistoryNum){
        return _activityClass.CallStatic<int>("hsp_coinHistory_getReasonTypeCode",coinHistoryNum);
    }

    public static String hsp_coinHistory_getMemo(int coinHistoryNum){
        return _activityClass.CallStatic<String>("hsp_coinHistory_getMemo",coinHistoryNum);
    }

    public static Int64 hsp_coinHistory_getRefundSequence(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getRefundSequence",coinHistoryNum);
    }

    /// <summary>
    /// The registration time is returned as a raw Int64. Its unit and epoch are decided by the Java
    /// side.
    /// </summary>
    public static Int64 hsp_coinHistory_getRegisterTime(int coinHistoryNum){
        return _activityClass.CallStatic<Int64>("hsp_coinHistory_getRegisterTime",coinHistoryNum);
    }

    public static String hsp_coinHistory_getReserved(int coinHistoryNum){
        return _activityClass.CallStatic<String>("hsp_coinHistory_getReserved",coinHistoryNum);
    }

    /*Core*/
    public static bool hsp_core_createInstance(int gameNo, String gameId, String gameVersion, String cbGameObject){
        
        // The callback GameObject is passed only by its name as a string. The bool result is
        // returned straight from the Java call.
        return _activityClass.CallStatic<bool>("hsp_core_createInstance" , gameNo , gameId , gameVersion , cbGameObject);
    }

    public static int hsp_core_getServiceProperties(){
        
        // Returns an object number and not a service properties object. Wrapping the number
        // happens elsewhere.
        return _activityClass.CallStatic<int>("hsp_core_getServiceProperties");
    }

    public static int hsp_core_getGameNo(){
        return _activityClass.CallStatic<int>("hsp_core_getGameNo");
    }

    public static String hsp_core_getGameID(){
        return _activityClass.CallStatic<String>("hsp_core_getGameID");
    }

    public static String hsp_core_getGameVersion(){
        return _activityClass.CallStatic<String>("hsp_core_getGameVersion");
    }

    public static String hsp_core_getTicket(){
        return _activityClass.CallStatic<String>("hsp_core_getTicket");
    }

    /// <summary>
    /// The state and the login type are returned as raw int codes.
    /// </summary>
    public static int hsp_core_getState(){
        return _activityClass.CallStatic<int>("hsp_core_getState");
    }

    public static Int64 hsp_core_getMemberNo(){
        return _activityClass.CallStatic<Int64>("hsp_core_getMemberNo");
    }

    public static int hsp_core_getLoginType(){
        return _activityClass.CallStatic<int>("hsp_core_getLoginType");
    }

    public static String hsp_core_getOAuthAccessToken(){
        return _activityClass.CallStatic<String>("hsp_core_getOAuthAccessToken");
    }

    /// <summary>
    /// The manualLogin flag and the handler number are forwarded as they are. The outcome is not
    /// returned here.
    /// </summary>
    public static void hsp_core_login(bool manualLogin , int handlerNum){
        _activityClass.CallStatic("hsp_core_login",manualLogin, handlerNum);
    }

    /// <summary>
    /// Selects the OAuth provider by an int type code rather than by name.
    /// </summary>
    public static void hsp_core_login_oauthprovider(int oauthProviderType , int handlerNum){
        _activityClass.CallStatic("hsp_core_login_oauthprovider" , oauthProviderType , handlerNum);
    }

    public static void hsp_core_logout(int handlerNum){
        _activityClass.CallStatic("hsp_core_logout" , handlerNum);
    }

    public static void hsp_core_suspend(int handlerNum){
        _activityClass.CallStatic("hsp_core_suspend" , handlerNum);
    }


    /// <summary>
    /// The account operations from here to requestServerUTC forward only a handler number, except
    /// requestMappingToAccountByType, which also passes an int mapping type.
    /// </summary>
    public static void hsp_core_resetAccount(int handlerNum){
        _activityClass.CallStatic("hsp_core_resetAccount" , handlerNum);
    }

    public static void hsp_core_withdrawAccount(int handlerNum){
        _activityClass.CallStatic("hsp_core_withdrawAccount" , handlerNum);
    }

    public static void hsp_core_requestMappingToAccount(int handlerNum){
        _activityClass.CallStatic("hsp_core_requestMappingToAccount" , handlerNum);
    }

    public static void hsp_core_requestMappingToAccountByType(int mappingType, int handlerNum){
        _activityClass.CallStatic("hsp_core_requestMappingToAccountByType" , mappingType, handlerNum);
    }

    public static void hsp_core_requestServerUTC(int handlerNum){
        _activityClass.CallStatic("hsp_core_requestServerUTC" , handlerNum);
    }
    
    /*DetailedProfile*/

    public static String hsp_detailedProfile_toString(int detailedProfileNum){
        // The detailed profile accessors read one field each from the Java-side profile object
        // with the given number. Relations, age and gender are returned as raw ints.
        return _activityClass.CallStatic<String>("hsp_detailedProfile_toString" , detailedProfileNum);
    }

    public static bool hsp_detailedProfile_isAdmin(int detailedProfileNum){
        return _activityClass.CallStatic<bool>("hsp_detailedProfile_isAdmin" , detailedProfileNum);
    }

    public static int hsp_detailedProfile_getRelationTypeFromMe(int detailedProfileNum){
        return _activityClass.CallStatic<int>("hsp_detailedProfile_getRelationTypeFromMe" , detailedProfileNum);
    }

    public static int hsp_detailedProfile_getRelationTypeToMe(int detailedProfileNum){
        return _activityClass.CallStatic<int>("hsp_detailedProfile_getRelationTypeToMe" , detailedProfileNum);
    }

    public static bool hsp_detailedProfile_isNicknameChanged(int detailedProfileNum){
        return _activityClass.CallStatic<bool>("hsp_detailedProfile_isNicknameChanged" , detailedProfileNum);
    }

    public static int hsp_detailedProfile_getAge(int detailedProfileNum){
        return _activityClass.CallStatic<int>("hsp_detailedProfile_getAge" , detailedProfileNum);
    }

    public static int hsp_detailedProfile_getGender(int detailedProfileNum){
        return _activityClass.CallStatic<int>("hsp_detailedProfile_getGender" , detailedProfileNum);
    }

    public static String hsp_detailedProfile_getTodayWords(int detailedProfileNum){
        return _activityClass.CallStatic<String>("hsp_detailedProfile_getTodayWords" , detailedProfileNum);
    }
}
