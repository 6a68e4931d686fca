// Stand-in for the Java side of the HSP platform SDK (com.drametor.hsp.unityPlugin.HSPUnityPluginActivity), which
// HSPUnityPluginController calls through AndroidJavaClass.CallStatic. Like the SDK it keeps native objects (results, coins)
// in a table under numbers, and answers asynchronous calls with UnitySendMessage to the GameObject named at createInstance,
// in the "$"-separated layouts the controller's hsp_*_on* methods read.
// It plays a guest account: launching state OK, guest login with a member number (setting TALLAZA_HSP_MEMBER_NO, else one
// drawn on the first login and kept in <data folder>/hsp/member_no, as the SDK keeps its account outside the game's files),
// no LINE account (nor the LINE app), coin balance 0. Payments answer unpaid; spending coins fails unless a test has set
// a balance.
// With the setting TALLAZA_LINE_FRIENDS (the friends' member numbers, comma-separated) the member is linked to LINE: each
// member's mid is "u" + its member number and its LINE name "LINE member " + it, the LINE app is installed, the friend list
// is those members, and the messages sent (app links, photos) are written to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace JavaSide
{
    [JavaClass("com.drametor.hsp.unityPlugin.HSPUnityPluginActivity")]
    public static class HSPUnityPluginActivity
    {
        sealed class Result
        {
            public int code;
            public string domain;
            public string detail;
        }

        static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        static int nextObjectNum = 1;
        static readonly HashSet<long> doneCoinActions = new HashSet<long>();
        static long nextCoinAction = DateTime.UtcNow.Ticks;

        static string callbackObject;
        static int gameNo;
        static string gameId;
        static string gameVersion;
        static bool loggedIn;
        static long memberNo;

        /// <summary>The player's coin balance on the SDK's coin server. Only a test sets it.</summary>
        public static long CoinBalance;

        /// <summary>For tests: the balance the coin server holds for the player.</summary>
        public static void SetCoinBalanceForTest(long balance)
        {
            CoinBalance = balance;
        }

        // ---- core ----

        public static bool hsp_core_createInstance(int no, string id, string version, string cbGameObject)
        {
            gameNo = no;
            gameId = id;
            gameVersion = version;
            callbackObject = cbGameObject;
            return true;
        }

        public static int hsp_core_getServiceProperties() { return callbackObject != null ? 0 : -1; }
        public static int hsp_core_getGameNo() { return gameNo; }
        public static string hsp_core_getGameID() { return gameId; }
        public static string hsp_core_getGameVersion() { return gameVersion; }

        public static void hsp_core_login(bool manualLogin, int handlerNum)
        {
            if (callbackObject == null) return;
            memberNo = GuestMemberNo();
            loggedIn = true;
            Reply("hsp_core_login_onLogin", handlerNum, Success(), Bool(true));
        }

        public static int hsp_core_getState()
        {
            return (int)(loggedIn ? HSPCore.HSPState.LOGIN : HSPCore.HSPState.INACTIVE);
        }

        public static long hsp_core_getMemberNo() { return loggedIn ? memberNo : 0; }

        public static int hsp_core_getLoginType()
        {
            return (int)(loggedIn ? HSPCore.HSPLoginType.GUEST : HSPCore.HSPLoginType.UNKNOWN);
        }

        /// <summary>Linking the guest to a LINE account needs the LINE app's sign-in, which is not here: the player cancels.</summary>
        public static void hsp_core_requestMappingToAccount(int handlerNum)
        {
            Reply("hsp_core_requestMappingToAccount_onIdpIDMap", handlerNum,
                NewResult(HSPResult.HSPResultCode.HSP_RESULT_CODE_USER_CANCELED, HSPResult.HSPResultDomain.HSP_RESULT_DOMAIN_LOGINSERVICE, "no LINE account here"));
        }

        // The SDK's own screens (notices, terms): none is ever open here.
        public static void hsp_uiLauncher_closeAllView() { }

        // ---- service properties ----

        public static void hsp_serviceProperties_loadServiceProperties(int handlerNum)
        {
            Reply("hsp_serviceProperties_loadServiceProperties_onServicePropertiesLoad", handlerNum, Success());
        }

        public static int hsp_serviceProperties_getLaunchingState()
        {
            return (int)HSPServiceProperties.HSPLaunchingState.SUCCESS;
        }

        // ---- LINE: a guest has no LINE account; a member linked by the setting has the friends it names ----

        /// <summary>The friends' member numbers when the member is linked to LINE (setting TALLAZA_LINE_FRIENDS), else null.</summary>
        static long[] LineFriends()
        {
            var setting = Environment.GetEnvironmentVariable("TALLAZA_LINE_FRIENDS");
            if (setting == null) return null;
            return setting.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
        }

        static string MidOf(long no) { return "u" + no.ToString(CultureInfo.InvariantCulture); }

        /// <summary>A linked member's LINE name: "LINE member" and its member number.</summary>
        static string LineName(long no) { return "LINE member " + no.ToString(CultureInfo.InvariantCulture); }

        public static bool hsp_line_isAccountAuthorized() { return loggedIn && LineFriends() != null; }

        /// <summary>The LINE app is installed on this device when the member is linked to LINE.</summary>
        public static bool hsp_line_isInstalled() { return LineFriends() != null; }

        public static void hsp_line_queryMids(long[] memberNos, int handlerNum)
        {
            if (!hsp_line_isAccountAuthorized())
            {
                Reply("hsp_line_queryMids_onMidsReceive", handlerNum, Int(0), Success());
                return;
            }
            Reply("hsp_line_queryMids_onMidsReceive", handlerNum, Int(memberNos.Length),
                string.Concat(memberNos.Select(no => Long(no) + Str(MidOf(no)))), Success());
        }

        /// <summary>The friends named by the setting, a page from offset, each with its LINE name.</summary>
        public static void hsp_line_queryLineFriends(int offset, int count, int handlerNum)
        {
            var friends = LineFriends() ?? new long[0];
            var page = friends.Skip(offset).Take(count).ToArray();
            Reply("hsp_line_queryLineFriends_onFriendsReceive", handlerNum, Int(page.Length),
                string.Concat(page.Select(no => Str(LineName(no)) + Str("") + Str("") + Str(MidOf(no)) + Long(no))),
                Int(friends.Length), Success());
        }

        public static void hsp_line_sendAppLinkMessageWithMid(string[] receiverMids, string text, string previewUrl, string subText,
            string altText, string linkText, string iLinkUri, string aLinkUri, int handlerNum)
        {
            Debug.Log("LINE app-link message to " + string.Join(",", receiverMids) + ": " + text + " / " + subText + " [" + linkText + "]");
            Reply("hsp_line_sendAppLinkMessageWithMid_onMessageSend", handlerNum, Success());
        }

        public static bool hsp_line_sendImageMessage(string imagePath)
        {
            if (!hsp_line_isAccountAuthorized()) return false;
            Debug.Log("LINE image message: " + imagePath);
            return true;
        }

        // ---- profiles: the player's own, with no image; a guest has no nickname until the player sets one, a linked member its LINE name ----

        sealed class Profile
        {
            public long memberNo;
            public string nickname = "";
        }

        public static void hsp_myProfile_loadMyProfile(int handlerNum)
        {
            if (!loggedIn)
            {
                Reply("hsp_myProfile_loadMyProfile_onMyProfileLoad", handlerNum, Int(-1),
                    NewResult(HSPResult.HSPResultCode.HSP_RESULT_CODE_NOT_INITIALIZED, HSPResult.HSPResultDomain.HSP_RESULT_DOMAIN_HSPSERVICE, "not logged in"));
                return;
            }
            var profile = new Profile { memberNo = memberNo, nickname = hsp_line_isAccountAuthorized() ? LineName(memberNo) : "" };
            Reply("hsp_myProfile_loadMyProfile_onMyProfileLoad", handlerNum, Int(Store(profile)), Success());
        }

        /// <summary>The member's detailed profile: age and gender not given.</summary>
        public static void hsp_profile_loadDetailedProfile(int profileNum, int handlerNum)
        {
            Reply("hsp_profile_loadDetailedProfile_onDetailedProfileLoad", handlerNum, Int(Store(new Profile { memberNo = memberNo })), Success());
        }

        public static int hsp_detailedProfile_getAge(int detailedProfileNum) { return 0; }
        public static int hsp_detailedProfile_getGender(int detailedProfileNum) { return (int)HSPDetailedProfile.HSPGender.HSP_GENDER_UNKNOWN; }

        public static long hsp_profile_getMemberNo(int profileNum) { var p = GetProfile(profileNum); return p == null ? 0 : p.memberNo; }
        public static string hsp_profile_getNickname(int profileNum) { var p = GetProfile(profileNum); return p == null ? null : p.nickname; }
        public static bool hsp_profile_isValid(int profileNum) { return GetProfile(profileNum) != null; }
        public static string hsp_profile_getProfileImageURL(int profileNum, bool isThumbnail) { return ""; }

        static Profile GetProfile(int num)
        {
            object o;
            return objects.TryGetValue(num, out o) ? o as Profile : null;
        }

        // ---- results ----

        public static bool hsp_result_isSuccess(int resultNum) { return GetResult(resultNum).code == HSPResult.HSPResultCode.HSP_RESULT_CODE_SUCCESS; }
        public static int hsp_result_getCode(int resultNum) { return GetResult(resultNum).code; }
        public static string hsp_result_getDomain(int resultNum) { return GetResult(resultNum).domain; }
        public static string hsp_result_getDetail(int resultNum) { return GetResult(resultNum).detail; }

        public static string hsp_result_toString(int resultNum)
        {
            var r = GetResult(resultNum);
            return string.Format("HSPResult(domain={0}, code={1}, detail={2})", r.domain, r.code, r.detail);
        }

        public static void hsp_global_releaseObject(int objectNum)
        {
            objects.Remove(objectNum);
        }

        // ---- utilities ----

        /// <summary>The device's country, from its locale; "ZZ" when the locale names none.</summary>
        public static string hsp_util_getCountryCode()
        {
            var culture = CultureInfo.CurrentCulture;
            if (culture.IsNeutralCulture || culture.Equals(CultureInfo.InvariantCulture)) return "ZZ";
            return new RegionInfo(culture.Name).TwoLetterISORegionName;
        }

        // ---- coins ----

        public static int hsp_coin_cac(int key, string coinTypeCode, long amount, string memo)
        {
            return NewCoin("add", coinTypeCode, null, amount, memo);
        }

        public static int hsp_coin_createRemoveCoin(string coinTypeCode, string itemTypeCode, long amount, string memo)
        {
            return NewCoin("remove", coinTypeCode, itemTypeCode, amount, memo);
        }

        public static int hsp_coin_createCoinInstance(string[] stringKeys, string[] stringValues, string[] intKeys, int[] intValues, string[] longKeys, long[] longValues)
        {
            var data = new Dictionary<string, object>();
            for (int i = 0; i < stringKeys.Length; i++) data[stringKeys[i]] = stringValues[i];
            for (int i = 0; i < intKeys.Length; i++) data[intKeys[i]] = (long)intValues[i];
            for (int i = 0; i < longKeys.Length; i++) data[longKeys[i]] = longValues[i];
            if (!data.ContainsKey("action") || !data.ContainsKey("amount") || !data.ContainsKey("transactionId")) return -1;
            return Store(data);
        }

        public static string hsp_coin_getCoinDataMap(int coinNum)
        {
            var data = GetCoin(coinNum);
            if (data == null) return null;
            var strings = data.Where(p => p.Value is string).ToList();
            var longs = data.Where(p => p.Value is long).ToList();
            var sb = new StringBuilder();
            sb.Append(Int(strings.Count));
            foreach (var p in strings) sb.Append(Str(p.Key)).Append(Str((string)p.Value));
            sb.Append(Int(0));
            sb.Append(Int(longs.Count));
            foreach (var p in longs) sb.Append(Str(p.Key)).Append(Long((long)p.Value));
            return sb.ToString();
        }

        public static string hsp_coin_toString(int coinNum)
        {
            var data = GetCoin(coinNum);
            return data == null ? null : "{" + string.Join(", ", data.Select(p => "\"" + p.Key + "\": \"" + p.Value + "\"")) + "}";
        }

        /// <summary>Spends coins when the balance covers them; the coin server here grants none. A repeated action is a duplicate.</summary>
        public static void hsp_coin_requestCoinAction(int coinNum, int handlerNum)
        {
            var data = GetCoin(coinNum);
            int code;
            if (data == null)
                code = HSPResult.HSPResultCode.HSP_RESULT_CODE_INVALID_PARAMETER;
            else if (!loggedIn)
                code = HSPResult.HSPResultCode.HSP_RESULT_CODE_NOT_INITIALIZED;
            else if (doneCoinActions.Contains((long)data["transactionId"]))
                code = HSPResult.HSPResultCode.HSP_RESULT_CODE_COIN_ADDCOIN_DUPLICATED_REQUEST;
            else if ((string)data["action"] == "add")
                code = HSPResult.HSPResultCode.HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_ITEM;
            else if (CoinBalance < (long)data["amount"])
                code = HSPResult.HSPResultCode.HSP_RESULT_CODE_COIN_ADDCOIN_NOT_ENOUGH_COIN;
            else
            {
                CoinBalance -= (long)data["amount"];
                doneCoinActions.Add((long)data["transactionId"]);
                code = HSPResult.HSPResultCode.HSP_RESULT_CODE_SUCCESS;
            }
            Reply("hsp_coin_requestCoinAction_onCoinAction", handlerNum, Long(CoinBalance),
                NewResult(code, HSPResult.HSPResultDomain.HSP_RESULT_DOMAIN_COIN, code == 0 ? "" : "coin action refused"));
        }

        // Free coins only: the balance, nothing purchased, all of it earned from activity.
        public static void hsp_coin_queryCoinBalance(string coinTypeCode, int handlerNum)
        {
            Reply("hsp_coin_queryCoinBalance_onQueryCoinBalance", handlerNum, Long(CoinBalance), Long(0), Long(CoinBalance), Success());
        }

        public static void hsp_coin_queryCachedCoinBalance(string coinTypeCode, int handlerNum)
        {
            Reply("hsp_coin_queryCachedCoinBalance_onQueryCoinBalance", handlerNum, Long(CoinBalance), Long(0), Long(CoinBalance), Success());
        }

        // ---- payment: nothing is ever paid ----

        public static void hsp_payment_initialize() { }
        public static void hsp_payment_uninitialize() { }
        public static bool hsp_payment_closePaymentService() { return true; }

        public static bool hsp_payment_purchase(string productId, int handlerNum)
        {
            Reply("hsp_payment_purchase_onPurchase", handlerNum,
                NewResult(HSPResult.HSPResultCode.HSP_RESULT_CODE_PAYMENT_SK_PAYMENT_CANCELLED, HSPResult.HSPResultDomain.HSP_RESULT_DOMAIN_PAYMENTSERVICE, "not paid"));
            return true;
        }

        // ---- helpers ----

        static long GuestMemberNo()
        {
            long no;
            if (long.TryParse(Environment.GetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO"), out no) && no > 0) return no;
            var file = Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "hsp", "member_no");
            if (File.Exists(file) && long.TryParse(File.ReadAllText(file).Trim(), out no) && no > 0) return no;
            no = 100000000L + new System.Random().Next(900000000);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, no.ToString(CultureInfo.InvariantCulture));
            return no;
        }

        static int NewCoin(string action, string coinTypeCode, string itemTypeCode, long amount, string memo)
        {
            var data = new Dictionary<string, object>();
            data["action"] = action;
            data["coinTypeCode"] = coinTypeCode ?? "";
            if (itemTypeCode != null) data["itemTypeCode"] = itemTypeCode;
            data["memo"] = memo ?? "";
            data["amount"] = amount;
            data["transactionId"] = nextCoinAction++;
            return Store(data);
        }

        static int Store(object o)
        {
            int num = nextObjectNum++;
            objects[num] = o;
            return num;
        }

        static Dictionary<string, object> GetCoin(int num)
        {
            object o;
            return objects.TryGetValue(num, out o) ? o as Dictionary<string, object> : null;
        }

        static Result GetResult(int num)
        {
            object o;
            if (objects.TryGetValue(num, out o) && o is Result) return (Result)o;
            return new Result { code = HSPResult.HSPResultCode.HSP_RESULT_CODE_INVALID_PARAMETER, domain = HSPResult.HSPResultDomain.HSP_RESULT_DOMAIN_ETC, detail = "no such result" };
        }

        static string NewResult(int code, string domain, string detail)
        {
            return Int(Store(new Result { code = code, domain = domain, detail = detail }));
        }

        static string Success()
        {
            return NewResult(HSPResult.HSPResultCode.HSP_RESULT_CODE_SUCCESS, HSPResult.HSPResultDomain.HSP_RESULT_DOMAIN_HSPSERVICE, "");
        }

        static string Int(int v) { return v.ToString(CultureInfo.InvariantCulture) + "$"; }
        static string Long(long v) { return v.ToString(CultureInfo.InvariantCulture) + "$"; }
        static string Bool(bool v) { return (v ? "true" : "false") + "$"; }
        static string Str(string s) { return s.Length.ToString(CultureInfo.InvariantCulture) + "$" + s + "$"; }

        static void Reply(string method, int handlerNum, params string[] fields)
        {
            AndroidJNIBridge.UnitySendMessage(callbackObject, method, Int(handlerNum) + string.Concat(fields));
        }
    }
}
