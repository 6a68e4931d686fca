using System;

/// <summary>
/// Managed wrapper around one result object held by the native SDK. The only state is the integer
/// handle mResultNum, and every getter asks the native side afresh through that handle, so the
/// values are never cached here.
/// </summary>
public class HSPResult {

	/// <summary>
	/// Handle that names the native result object. It is fixed at construction and passed unchanged
	/// to every native call and to the release list.
	/// </summary>
	private int mResultNum;

	/// <summary>
	/// The handle comes from the native side. This constructor does not check it, so a handle the
	/// SDK does not know is only noticed, if at all, by the native calls.
	/// </summary>
	public HSPResult(int resultNum) {
		HSPUnityPlugin.Log("[HSPResult] HSPResult : " + resultNum);
		mResultNum = resultNum;
	}

	/// <summary>
	/// The finalizer does not free the native object itself. It queues the handle on
	/// HSPUnityPluginController.sReleaseObjectList so the controller can release it later. This
	/// runs only when the garbage collector collects the wrapper, so the native object stays alive
	/// as long as game code holds an HSPResult.
	/// </summary>
	~HSPResult() {
		HSPUnityPlugin.Log ("[HSPResult] ~HSPResult : " + mResultNum);
		// The handle is queued once per wrapper. If two wrappers are built with the same handle,
		// the handle is queued twice.
		HSPUnityPluginController.sReleaseObjectList.Add (mResultNum);
	}

	/// <summary>
	/// Returns the SDK's own text for the result rather than a managed summary. It costs a native
	/// call and a log line on every call.
	/// </summary>
	public override string ToString() {
		string result = HSPUnityPluginController.hsp_result_toString (mResultNum);
		HSPUnityPlugin.Log ("[HSPResult] ToString : " + result);
		return result;
	}

	/// <summary>
	/// The returned text is expected to match one of the strings in HSPResultDomain. Codes are
	/// shared across domains, so read the domain before you interpret GetCode.
	/// </summary>
	public string GetDomain() {
		string result = HSPUnityPluginController.hsp_result_getDomain (mResultNum);
		HSPUnityPlugin.Log ("[HSPResult] GetDomain : " + result);
		return result;
	}

	/// <summary>
	/// The result code is only meaningful together with GetDomain. The same number appears under
	/// more than one group below. For example, 524290 is both HSP_RESULT_CODE_GETMATCH and
	/// HSP_RESULT_CODE_PAYMENT_PRODUCT_REQUEST_INVALID_IDENTIFIER, and 589825 is both
	/// HSP_RESULT_CODE_GETRELEASEDGAMECLIENTLIST and HSP_RESULT_CODE_CGP_LAUNCHING_FAILED.
	/// </summary>
	public int GetCode() {
		int result = HSPUnityPluginController.hsp_result_getCode (mResultNum);
		HSPUnityPlugin.Log ("[HSPResult] GetCode : " + result);
		return result;
	}

	/// <summary>
	/// Free-form detail text from the SDK, meant for logs and diagnosis. Do not branch on its
	/// contents; branch on the code and domain instead.
	/// </summary>
	public string GetDetail() {
		string result = HSPUnityPluginController.hsp_result_getDetail (mResultNum);
		HSPUnityPlugin.Log ("[HSPResult] GetDetail : " + result);
		return result;
	}

	/// <summary>
	/// The success decision is made by the native side. This method does not compare GetCode with
	/// HSP_RESULT_CODE_SUCCESS, so use this flag rather than testing for zero yourself.
	/// </summary>
	public bool IsSuccess() {
		bool result = HSPUnityPluginController.hsp_result_isSuccess (mResultNum);
		HSPUnityPlugin.Log ("[HSPResult] IsSuccess : " + result);
		return result;
	}

	/// <summary>
	/// Asynchronous. The page address is delivered later through callback.OnResultPageURLReceive,
	/// keyed by a handler number taken from the controller.
	/// </summary>
	public void RequestResultPageURL(HSPRequestResultPageURLCB callback) {

		HSPUnityPlugin.Log ("[HSPResult] RequestResultPageURL");

		// A handler number is taken even when callback is null, because the native call below
		// always needs one.
		int handlerNum = HSPUnityPluginController.getHandlerNum ();
		// With a null callback nothing is registered, so the native request is still sent but its
		// reply has no receiver in sHandlerMap.
		if (callback != null) {
			// The callback is registered before the native request goes out, so a reply that
			// arrives at once can still find it. Reordering these two steps would open a window
			// where the reply is lost.
			HSPUnityPluginController.sHandlerMap.Add (handlerNum, callback);
		}

		// The handle and the handler number are both passed through; the reply is matched back to
		// the callback by handlerNum alone.
		HSPUnityPluginController.hsp_result_requestResultPageURL (mResultNum, handlerNum);
	}


	/**
	 * HSP Result - Domain
	 */
	public class HSPResultDomain {
		/// <summary>
		/// String constants compared against the text returned by GetDomain. The values must match
		/// the SDK's domain names exactly.
		/// </summary>
		public const string HSP_RESULT_DOMAIN_HTTPMANAGER = "HTTPMANAGER";
		public const string HSP_RESULT_DOMAIN_MFSCONNECTOR = "MFSCONNECTOR";
		public const string HSP_RESULT_DOMAIN_BIPSERVICE = "BIPSERVICE";
		public const string HSP_RESULT_DOMAIN_ICONSERVICE = "ICONSERVICE";
		public const string HSP_RESULT_DOMAIN_NOTICESERVICE = "NOTICESERVICE";
		public const string HSP_RESULT_DOMAIN_LAUNCHINGSERVICE = "LAUNCHINGSERVICE";
		public const string HSP_RESULT_DOMAIN_PHOTOSERVICE = "PHOTOSERVICE";
		public const string HSP_RESULT_DOMAIN_LOGINSERVICE = "LOGINSERVICE";
		public const string HSP_RESULT_DOMAIN_HSPSERVICE = "HSPSERVICE";
		public const string HSP_RESULT_DOMAIN_MASHUP = "MASHUP";
		public const string HSP_RESULT_DOMAIN_WEBCLIENTSERVICE = "WEBCLIENTSERVICE";
		public const string HSP_RESULT_DOMAIN_CGPSERVICE = "CGPSERVICE";
		public const string HSP_RESULT_DOMAIN_PAYMENTSERVICE = "PAYMENTSERVICE";
		public const string HSP_RESULT_DOMAIN_UILAUNCHER = "UILAUNCHER";
		public const string HSP_RESULT_DOMAIN_ETC = "ETC";
		public const string HSP_RESULT_DOMAIN_ITEMDELIVERY = "ITEMDELIVERY";
		public const string HSP_RESULT_DOMAIN_COIN = "COIN";
	}

	/**
	 * HSP Result - Code
	 */
	public class HSPResultCode {

		/** @ingroup BASIC_COMMON
		 * @brief Common result codes */
		public const int HSP_RESULT_CODE_SUCCESS = 0;

		/// <summary>
		/// Codes from 4097 to 4109 are consecutive. 4097 is 0x1001, so this group sits in the
		/// 0x1000 block.
		/// </summary>
		public const int HSP_RESULT_CODE_ERROR = 1;

		/// <summary>
		/// 4097 is 0x1001, the first code of the 0x1000 block.
		/// </summary>
		public const int HSP_RESULT_CODE_CONNECTION_FAIL = 4097;

		public const int HSP_RESULT_CODE_TIMEOUT = 4098;

		public const int HSP_RESULT_CODE_INVALID_PARAMETER = 4099;

		public const int HSP_RESULT_CODE_NOT_ENOUGH_MEMORY = 4100;

		public const int HSP_RESULT_CODE_NOT_INITIALIZED = 4101;

		public const int HSP_RESULT_CODE_IMAGE_ENCODING = 4102;

		public const int HSP_RESULT_CODE_JSON_PARSING = 4103;

		/// <summary>
		/// The SDK reports this when a call arrives off its main thread. Wrapper methods make no
		/// thread switch of their own.
		/// </summary>
		public const int HSP_RESULT_CODE_NOT_A_MAINTHREAD = 4104;

		public const int HSP_RESULT_CODE_NOT_LOGIN = 4105;

		public const int HSP_RESULT_CODE_NOT_SUPPORTED_FUNCTION = 4106;

		public const int HSP_RESULT_CODE_DETECTED_CRACKING = 4107;

		public const int HSP_RESULT_CODE_NETWORK_RESTORING = 4108;

		public const int HSP_RESULT_CODE_UNSUPPORTED_SERVICE_DOMAIN = 4109;


		/// <summary>
		/// 61440 is 0xF000, so the codes from here to 61447 form a separate block at the top of the
		/// 16-bit range.
		/// </summary>
		public const int HSP_RESULT_CODE_UNKNOWN_ERROR = 61440;

		public const int HSP_RESULT_CODE_INTERNAL_ERROR = 61441;

		public const int HSP_RESULT_CODE_INVALID_PHONENUMBER = 61444;

		public const int HSP_RESULT_CODE_INVALID_NOTICE_URL = 61445;

		public const int HSP_RESULT_CODE_INVALID_LAUNCHING_INFO = 61446;

		public const int HSP_RESULT_CODE_NOT_INSTALLED_APP = 61447;


		/** @ingroup SERVICE_NETWORK_SERVICE
		 * @brief Common result telecommunication codes between server and client */
		public const int HSP_RESULT_CODE_GAMEINFO_FAIL = 8193;

		/// <summary>
		/// Codes from 8193 (0x2001) to 8204 form the 0x2000 block that starts with
		/// HSP_RESULT_CODE_GAMEINFO_FAIL.
		/// </summary>
		public const int HSP_RESULT_CODE_CLIENT_VERSION_FAIL = 8194;

		public const int HSP_RESULT_CODE_CLIENT_LATEST_VERSION_EXIST = 8195;

		public const int HSP_RESULT_CODE_DRAMETOR_INSPECTION = 8196;

		public const int HSP_RESULT_CODE_GAME_INSPECTION = 8197;

		public const int HSP_RESULT_CODE_PLATFORM_INSPECTION = 8198;

		public const int HSP_RESULT_CODE_BLOCKED_DEVICE = 8199;

		public const int HSP_RESULT_CODE_NOT_USABLE_DEVICE = 8200;

		public const int HSP_RESULT_CODE_RESOURCE_UPDATE_FAIL = 8201;

		public const int HSP_RESULT_CODE_ADMIN_NOT_LOGINABLE = 8202;

		public const int HSP_RESULT_CODE_ADMIN_NOT_PLAYABLE = 8203;

		public const int HSP_RESULT_CODE_SERVICE_CLOSED = 8204;


		/** @ingroup SERVICE_LOGIN_SERVICE
		 * @brief Common result codes between server and client */

		public const int HSP_RESULT_CODE_WAITING_LOGIN = 12289;

		/// <summary>
		/// 12291 is 0x3003. The login group is split between the 0x3000 block (12289, 12291) and
		/// the 0x4000 block (16385, 16389).
		/// </summary>
		public const int HSP_RESULT_CODE_ALREADY_LOGIN = 12291;

		public const int HSP_RESULT_CODE_LOGIN_FAIL = 16385;

		public const int HSP_RESULT_CODE_USER_CANCELED = 16389;


		/** @ingroup SERVICE_PHOTOSERVICE
		 * @brief Common result codes between server and client */

		public const int HSP_RESULT_CODE_NOT_FOUND_FILE = 20481;


		/** @ingroup SERVICE_AUTHENTICATION_SERVICE
		 * @brief Common result codes between server and client */

		public const int HSP_RESULT_CODE_EXIST_SNO = -2130706430;

		/// <summary>
		/// These negative values are 32-bit patterns with the top bit set. For example, -2130706430
		/// is 0x81000002 stored as a signed int, so compare them as int values and never widen them
		/// as unsigned.
		/// </summary>
		public const int HSP_RESULT_CODE_CANNOT_FOUND_ACCOUNT = -2130706427;

		public const int HSP_RESULT_CODE_ID_WAS_BANNED = -2130706426;

		/**
		 * 기존 인증된 라인 계정 또는 스완 계정으로 가입하려는 경우
		 */
		public const int HSP_RESULT_CODE_MAPPED_BY_OTHER_DEVICE = -2130706370;

		public const int HSP_RESULT_CODE_ALREADY_MAPPED_ACCOUNT = -2130706329;

		/**
		 * account is already mapping by another device. 다른 핸드폰에 의해서 스완 계정이 이미 매핑되어 있음.
		 */
		public const int HSP_RESULT_CODE_ALREADY_MAPPED_ACCOUNT_SG = 2130706323;

		/// <summary>
		/// This value is negative, while HSP_RESULT_CODE_ALREADY_MAPPED_ACCOUNT_SG just above is
		/// positive. Keep each sign exactly as written when matching codes.
		/// </summary>
		public const int HSP_RESULT_CODE_PUNISHED_USER = -2130706321;

		/// <summary>
		/// This code is positive even though it sits among the negative authentication codes.
		/// Matching against it must use the exact value written here.
		/// </summary>
		public const int HSP_RESULT_CODE_BACKGROUND_APP_EXIST = 2130702323;

		// 세션 기간 만료 또는 이미 로그아웃(강제 로그인 세션 만료 또는 인증NO 만료)
		public const int HSP_RESULT_CODE_INVALID_OAUTH_TICKET = 2130702320;
		
		// 등록 완료 계정 초기화 횟수 초과
		public const int HSP_RESULT_CODE_EXCEEDED_RESET_ACCOUNT = 2130702319;

		/** @ingroup SSORun
		 * @brief Common result codes between HSP and Wrapper */
		
		public const int HSP_RESULT_CODE_NOT_EXIST_AUTH_DATA = -2130665472;

		/// <summary>
		/// These values are negative too. -2130665472 is 0x8100A000 as a signed int, and the values
		/// that follow step by 1 within each 0x1000 block.
		/// </summary>
		public const int HSP_RESULT_CODE_WRITE_AUTH_DATA_FAIL = -2130665471;

		public const int HSP_RESULT_CODE_INVALID_USING_API = -2130661376;

		public const int HSP_RESULT_CODE_INVALID_USING_LOGIN_API = -2130661375;

		public const int HSP_RESULT_CODE_INVALID_ARGUMENT = -2130657280;

		public const int HSP_RESULT_CODE_TIME_OUT = -2130657279;

		public const int HSP_RESULT_CODE_INVALID_SYSTEM_INFO = -2130653184;

		public const int HSP_RESULT_CODE_INVALID_NETWORK = -2130653183;


		/** @ingroup AUTHENTICATION_SERVICE
		 * @brief AuthenticationService result codes */
		/**
		 * @internal
		 * @brief 인증
		 */
		public const int HSP_RESULT_CODE_TICKETAUTH = 65537;

		/**
		 * @internal
		 * @brief 시스템 상태 관련 내 정보 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILE = 65538;

		/**
		 * @internal
		 * @brief 클라이언트 인증
		 */
		public const int HSP_RESULT_CODE_GETLOGINNOTICE = 65539;

		/**
		 * @internal
		 * @brief 업적 정보 DB 서버에 저장
		 */
		public const int HSP_RESULT_CODE_PROCESSACHIEVE = 65540;

		/**
		 * @internal
		 * @brief 계정/게임별 최초 접속 확인
		 */
		public const int HSP_RESULT_CODE_CHECKFIRSTENTER = 65541;

		/**
		 * @internal
		 * @brief 인증서버에서 프로파일 정보 가져옴
		 */
		public const int HSP_RESULT_CODE_GETPROFILEFROMSVC = 65542;

		/**
		 * @internal
		 * @brief 상태 정보 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPRESENCE = 65543;

		/**
		 * @internal
		 * @brief 최근 플레이한 게임 갱신 (서비스 게임, MFS 연결)
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILERECENTPLAYEDGAME = 65544;

		/**
		 * @internal
		 * @brief 플레이한 게임 리스트 업데이트 (MFS 연결)
		 */
		public const int HSP_RESULT_CODE_UPDATEPLAYEDGAME = 65545;

		/**
		 * @internal
		 * @brief 휴대폰 번호가 너무 긴 경우
		 */
		public const int HSP_RESULT_CODE_LONGPHONENO = 131073;

		/**
		 * @internal
		 * @brief SMS 인증코드가 일치하지 않음
		 */
		public const int HSP_RESULT_CODE_INVALIDTODAYWORD = 131074;

		/**
		 * @internal
		 * @brief SMS 인증코드 생성 경과 시간이  명세에서 지정한 시간을 초과하는 경우
		 */
		public const int HSP_RESULT_CODE_GETSMSCERTNO = 131075;

		/**
		 * @internal
		 * @brief SCEF에서 internal error 응답이 온 경우 또는 사용자의 연동 대상이 설정되어 있지 않은 경우
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILEOPTION = 131076;

		/**
		 * @internal
		 * @brief 내 정보 UPS 닉네임 갱신
		 */
		public const int HSP_RESULT_CODE_UPSSETNICKNAME = 131077;

		/**
		 * @internal
		 * @brief 내 정보 UPS 휴대전화번호 갱신
		 */
		public const int HSP_RESULT_CODE_UPSSETPHONENO = 131078;

		/**
		 * @internal
		 * @brief 내 정보 서비스 닉네임 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPRESENCENICKNAME = 131079;

		/**
		 * @internal
		 * @brief 내 정보 MFS 닉네임 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILENICKNAME = 131080;

		/**
		 * @internal
		 * @brief 내 정보 ID 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILEME2DAYID = 131081;

		/**
		 * @internal
		 * @brief 내 상태메세지 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILETODAYWORD = 131082;

		/**
		 * @internal
		 * @brief 업적 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEACHIEVE = 131083;

		/**
		 * @internal
		 * @brief 내 전화번호 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILEPHONENO = 131084;

		/**
		 * @internal
		 * @brief 내 정보 서비스 ID 갱신
		 */
		public const int HSP_RESULT_CODE_UPDATEPRESENCESERVICENO = 131085;

		/**
		 * @internal
		 * @brief nickname이 길이 제한을 초과한 경우
		 */
		public const int HSP_RESULT_CODE_LONGNICKNAME = 131086;

		/**
		 * @internal
		 * @brief todayWord가 길이 제한을 초과한 경우
		 */
		public const int HSP_RESULT_CODE_LONGTODAYWORD = 131087;

		/**
		 * @internal
		 * @brief 상태정보 조회
		 */
		public const int HSP_RESULT_CODE_GETPRESENCE = 131088;

		/**
		 * @internal
		 * @brief 내 정보 조회 
		 */
		public const int HSP_RESULT_CODE_GETPROFILE = 131089;

		/**
		 * @internal
		 * @brief 플레이한 게임의 게임정보 조회 
		 */
		public const int HSP_RESULT_CODE_GETGAMEINFOFORPROFILE = 131090;

		/**
		 * @internal
		 * @brief 서비스관계코드 조회 
		 */
		public const int HSP_RESULT_CODE_GETRELATIONCODE = 131091;

		/**
		 * @internal
		 * @brief 게임 정보 상세 조회 
		 */
		public const int HSP_RESULT_CODE_GETGAMEBRIEFLIST = 131093;

		/**
		 * @internal
		 * @brief 게임 정보 상세 조회 
		 */
		public const int HSP_RESULT_CODE_GETGAMEDETAIL = 131094;


		/**
		 * @internal
		 * @brief 실행할 게임정보 수집 
		 */
		public const int HSP_RESULT_CODE_GETRECENTPLAYEDGAMEINFO = 131095;


		/**
		 * @internal
		 * @brief 게임사용자 데이타 조회 
		 */
		public const int HSP_RESULT_CODE_GETGAMEUSERDATA = 131096;

		/**
		 * @internal
		 * @brief 게임사용자 데이타 저장 
		 */
		public const int HSP_RESULT_CODE_SETGAMEUSERDATA = 131097;

		/**
		 * @internal
		 * @brief 수속된 휴대전화번호 저장
		 */
		public const int HSP_RESULT_CODE_UPDATEALLOWEDPHONEBOOK = 131098;

		/**
		 * @internal
		 * @brief 유효하지 않은 닉네임일 경우
		 */
		public const int HSP_RESULT_CODE_INVALIDNICKNAME = 131099;


		/**
		 * @internal
		 * @brief 게임사용자 징계 정보 조회
		 */
		public const int HSP_RESULT_CODE_GETPUNISHEDINFO = 131100;

		/**
		 * @internal
		 * @brief 상태메세지 변경을 위해 해당 회원의 Mysql 정보를 선 변경
		 */
		public const int HSP_RESULT_CODE_REQMODIFYTODAYWORD = 131101;

		/**
		 * @internal
		 * @brief FindIDVC 에서 hno를 이용한 내 정보 조회
		 */
		public const int HSP_RESULT_CODE_REQGETUSERPROFILEBYHNO = 131102;

		/**
		 * @internal
		 * @brief FindIDVC 에서 snolist에 대한 사용자 상태정보 요청
		 */
		public const int HSP_RESULT_CODE_GSGETUSERPRESENCELIST = 131103;

		/**
		 * @internal
		 * @brief FindIDVC 에서 추출한 닉네임 혹은 이메일로 사용자 상태정보 요청
		 */
		public const int HSP_RESULT_CODE_GSSETUSERPRESENCELIST = 131104;

		/// <summary>
		/// 131105 is 0x20021. This group runs in the 0x20000 range, the one that starts at 131073.
		/// </summary>
		public const int HSP_RESULT_CODE_CHECKPHONENO = 131105;

		/**
		 * @internal
		 * @brief 내 정보 변경( MOBILE 프로파일 )
		 */
		public const int HSP_RESULT_CODE_REQMODIFYMOBILEPROFILE = 131106;

		/**
		 * @internal
		 * @brief 생년월일 셋팅
		 */
		public const int HSP_RESULT_CODE_SETBIRTHDATE = 131107;

		/**
		 * @internal
		 * @brief 성별 셋팅
		 */
		public const int HSP_RESULT_CODE_SETGENDER = 131108;

		/**
		 * @internal
		 * @brief 회원계정 변경시 남은 모듈에 대한 정보 동기화
		 */
		public const int HSP_RESULT_CODE_NOTIFYSYNCMEMBERINFO = 131109;

		/**
		 * @internal
		 * @brief IdP 가변경 되었음 (idpid도 가변경)
		 	HSP 사용자는 다음 로그인시 IdP로 가입필요.
		 */
		public const int HSP_RESULT_CODE_UPDATEPROFILEIDPID = 131110;

		/**
		 * @internal
		 * @brief 휴대폰 번호 리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETPHONENOLIST = 131111;

		/**
		 * @internal
		 * @brief 플레이된 게임 수 조회
		 */
		public const int HSP_RESULT_CODE_GETPLAYEDGAMELIST = 131112;

		/**
		 * @internal
		 * @brief 여러 사용자 정보 조회
		 */
		public const int HSP_RESULT_CODE_REQFINDPROFILEINFOBYMULTIHID = 131113;

		/**
		 * @internal
		 * @brief 여러 사용자 정보 조회
		 */
		public const int HSP_RESULT_CODE_REQFINDPROFILEINFOBYMULTISNO = 131114;

		/**
		 * @internal
		 * @brief 게임장르 정보 조회
		 */
		public const int HSP_RESULT_CODE_GETGAMEGENREINFO = 131115;

		/**
		 * @internal
		 * @brief FindIDVC 에서 게임별 상대방 notify 주소정보를 불러오기
		 */
		public const int HSP_RESULT_CODE_GETGAMENOTIFYADDRESS = 131116;

		/**
		 * @internal
		 * @brief 게임 AppStore 주소
		 */
		public const int HSP_RESULT_CODE_GETGAMEAPPSTOREURLS = 131117;

		/**
		 * @internal
		 * @brief 게임을 플레이한 사용자목록 조회
		 */
		public const int HSP_RESULT_CODE_GETGAMEUSERLIST = 131118;

		/**
		 * @internal
		 * @brief 게임을 플레이한 사용자목록 조회
		 */
		public const int HSP_RESULT_CODE_GETPLAYEDGAMELOG = 131119;

		/// <summary>
		/// Consecutive with the codes on either side. 131120 follows 131119.
		/// </summary>
		public const int HSP_RESULT_CODE_GETIDPIDONWHITELIST = 131120;

		public const int HSP_RESULT_CODE_SETIDPID = 131121;

		/**
		 * @internal
		 * @brief membernoList에 0이 들어있을 경우 발생하는 오류, intenal 전용
		 */
		public const int HSP_RESULT_CODE_INVALIDMEMBERNO = 131122;

		/**
		 * @internal
		 * @brief 게임에서 자신의 프로필 조회
		 */
		public const int HSP_RESULT_CODE_GETMYPROFILE = 131123;

		/**
		 * @internal
		 * @brief 게임에서 자신의 프로필 조회
		 */
		public const int HSP_RESULT_CODE_GETCURRENTGAMENO = 131124;

		/**
		 * @internal
		 * @brief 게임에서 자신의 프로필 조회
		 */
		public const int HSP_RESULT_CODE_GETPROFILEDETAIL = 131125;

		/**
		 * @internal
		 * @brief 해당하는 게임번호 List 에서 해당 사용자가 플레이한 게임(번호) 조회
		 */
		public const int HSP_RESULT_CODE_GETPLAYEDGAMENOLIST = 131126;

		/// <summary>
		/// Consecutive with 131126 above. After 131129 the numbering jumps to 131136, so do not
		/// assume every value in the range is defined.
		/// </summary>
		public const int HSP_RESULT_CODE_SETIDPAUTHTICKET = 131127;

		public const int HSP_RESULT_CODE_GETIDPAUTHTICKET = 131128;

		/**
		 * @internal
		 * @brief 게임별 친구추천 등록 현황 조회
		 */
		public const int HSP_RESULT_CODE_GETREGISTEREDGAMERECOMMENDER = 131129;

		/**
		 * @internal
		 * @brief 게임별 친구추천하기 진행 가능 현황 조회
		 */
		public const int HSP_RESULT_CODE_GETREGISTERINGGAMERECOMMENDER = 131136;

		/**
		 * @internal
		 * @brief 게임별 친구추천하기 게임번호 확인
		 */
		public const int HSP_RESULT_CODE_CHECKGAMENOVALIDATION = 131137;

		/**
		 * @internal
		 * @brief 게임별 친구추천하기 현황 확인
		 */
		public const int HSP_RESULT_CODE_CHECKGAMERECOMMENDEREXISTENCE = 131138;

		/**
		 * @internal
		 * @brief 기존 게임별 친구추천하기 존재 확인
		 */
		public const int HSP_RESULT_CODE_ALREADYGAMERECOMMENDEREXISTING = 131139;

		/**
		 * @internal
		 * @brief 게임별 친구추천하기 현황 등록
		 */
		public const int HSP_RESULT_CODE_SETGAMERECOMMENDER = 131140;

		/**
		 * @internal
		 * @brief Me2day친구 추가 요청
		 */
		public const int HSP_RESULT_CODE_SENDREQADDFRIENDSFROMME2DAY = 131141;

		/**
		 * @internal
		 * @brief Twitter친구 추가 요청
		 */
		public const int HSP_RESULT_CODE_SENDREQADDFRIENDSFROMTWITTER = 131142;

		/**
		 * @internal
		 * @brief LINE친구 추가 요청
		 */
		public const int HSP_RESULT_CODE_SENDREQADDFRIENDSFROMLINE = 131143;

		/**
		 * @internal
		 * @brief 사용자의 이미지 정보 가져오기
		 */
		public const int HSP_RESULT_CODE_GETPHOTOURLLIST = 131144;

		/**
		 * @internal
		 * @brief 계정별 로그인 이력 정보
		 */
		public const int HSP_RESULT_CODE_GETLASTLOGINDEVICEKEYLIST = 131145;

		/**
		 * @internal
		 * @brief SMSRecommendQueue에 대한 Rollback에 실패하였을 경우
		 */
		public const int HSP_RESULT_CODE_INSERTSMSRECOMMEND = 196609;

		/**
		 * @internal
		 * @brief SNS 푸시처리를 위한 SendSmsRecommend 동기 실패
		 */
		public const int HSP_RESULT_CODE_SENDSMS = 196610;

		/**
		 * @internal
		 * @brief SmsCertNo 갱신 실패
		 */
		public const int HSP_RESULT_CODE_UPDATESMSCERTNO = 196611;

		/**
		 * @internal
		 * @brief String에 주어진 글자수 이상의 개수가 들어왔을때
		 */
		public const int HSP_RESULT_CODE_MAXSMSRECOMMEND = 196612;

		/**
		 * @internal
		 * @brief smsRecommend Msg 만들때 fromNickName에서 Content를 변환해놓은 String Reverse 실패
		 */
		public const int HSP_RESULT_CODE_MAKESMSRECOMMENDMSG = 196613;

		/**
		 * @internal
		 * @brief 전화번호 입력이 잘못되었을경우
		 */
		public const int HSP_RESULT_CODE_INVALIDPHONENO = 196614;

		/**
		 * @internal
		 * @brief 전화번호 부인시 이메일관련 내용 보낼 항목 초기화 오류
		 */
		public const int HSP_RESULT_CODE_SENDRECOMMENDEMAIL = 196615;

		/**
		 * @internal
		 * @brief 정책 정보를 가져 오지 못한 경우에서의 ResultCode
		 */
		public const int HSP_RESULT_CODE_SEARCHMEMBERWITHTYPE = 262145;

		/**
		 * @internal
		 * @brief SearchFollowers 이름으로 사람 찾기 jDOM 동적변수 입력하는 과정 중 에러
		 */
		public const int HSP_RESULT_CODE_SEARCHFOLLOWERS = 262146;

		/**
		 * @internal
		 * @brief jDOM 동적변수를 생성하여 리스트에 add하는 과정 중 에러
		 */
		public const int HSP_RESULT_CODE_SEARCHID = 262148;

		/**
		 * @internal
		 * @brief 닉네임으로 사람 찾기 jDOM 동적변수 입력하는 과정 중 에러
		 */
		public const int HSP_RESULT_CODE_SEARCHNICKNAME = 262149;

		/**
		 * @internal
		 * @brief 닉네임으로 사람 찾기 jDOM 동적변수를 생성하여 리스트에 add하는 과정 중 에러
		 */
		public const int HSP_RESULT_CODE_SEARCHNICKINLIST = 262150;

		/**
		 * @internal
		 * @brief 내 팔로잉 목록 중에 닉네임으로 사람 찾기
		 */
		public const int HSP_RESULT_CODE_SEARCHNICKINFOLLOWERS = 262151;

		/**
		 * @internal
		 * @brief 잘못된 SSO 정보가 들어온 경우 ResultCode
		 */
		public const int HSP_RESULT_CODE_INVALIDRELATIONTYPE = 262154;

		/**
		 * @internal
		 * @brief 적절하지 못한 MemberList에 대한 처리
		 */
		public const int HSP_RESULT_CODE_INVALIDUSERCOUNT = 262155;

		/**
		 * @internal
		 * @brief getProfile 과정 중 에러
		 */
		public const int HSP_RESULT_CODE_GETPROFILELIST = 262156;

		/**
		 * @internal
		 * @brief getPresence 과정 중 에러
		 */
		public const int HSP_RESULT_CODE_GETPRESENCELIST = 262158;

		/**
		 * @internal
		 * @brief 맞팔로잉 삭제 중 에러
		 */
		public const int HSP_RESULT_CODE_DELETEMEMBERLIST = 262160;

		/**
		 * @internal
		 * @brief 현 사용자가 MemberNo가 입력받은 List에 속해잇는지 확인하지 못했을때 return
		 */
		public const int HSP_RESULT_CODE_CHECKIFISMEMBER = 262161;

		/**
		 * @internal
		 * @brief 맞팔로잉 100명 제한 초과
		 */
		public const int HSP_RESULT_CODE_MAXINRELATION = 262162;

		/**
		 * @internal
		 * @brief 블랙리스트에 등록된 사용자를 맞팔로잉 시킬 수 없음.
		 */
		public const int HSP_RESULT_CODE_NOADDINRELATION = 262163;

		/**
		 * @internal
		 * @brief getBriefProfileList 과정 중에 에러
		 */
		public const int HSP_RESULT_CODE_GETBRIEFPROFILELIST = 262164;

		/**
		 * @internal
		 * @brief Me2dayNO에 대한 허용된 ID url 접근을 위한 정보 요청 실패시 ResultCode
		 */
		public const int HSP_RESULT_CODE_GETME2DAYIDONWHITELIST = 262165;

		/**
		 * @internal
		 * @brief 입력받은 멤버수가 1만명 혹은 입력받은 리스트 수가 1천명 이상일 경우
		 */
		public const int HSP_RESULT_CODE_TOOMANYPARAMETERS = 262166;

		/**
		 * @internal
		 * @brief 게임하기(온라인상태) 사용자 목록추출(이미 맞팔되어 있거나 이미 신청현황이 있는 사람은 제외)
		 */
		public const int HSP_RESULT_CODE_GETONLINEUSERLISTNOTINRELATION = 262167;

		/**
		 * @internal
		 * @brief 게임하기(랭킹순 상위) 사용자 목록추출(이미 맞팔되어 있거나 이미 신청현황이 있는 사람은 제외)
		 */
		public const int HSP_RESULT_CODE_GETRANKINGLISTNOTINRELATION = 262168;

		/**
		 * @internal
		 * @brief 닉네임으로 사람 찾기(Like절 제한) 100자 초과시 에러 추가
		 */
		public const int HSP_RESULT_CODE_SEARCHTOOLONGWORD = 262169;

		/**
		 * @internal
		 * @brief 갯수 불러오기
		 */
		public const int HSP_RESULT_CODE_GETRELATIONCOUNT = 262170;

		/**
		 * @internal
		 * @brief 맥팔일때 대처
		 */
		public const int HSP_RESULT_CODE_CHECKUSERRELATION = 262171;

		/**
		 * @internal
		 * @brief 회원정보 추출
		 */
		public const int HSP_RESULT_CODE_GETFRIENDINFOLIST = 262172;

		/**
		 * @internal
		 * @brief 화이트리스트 대상자 판단
		 */
		public const int HSP_RESULT_CODE_GETGAMEWHITELIST = 262173;

		/**
		 * @internal
		 * @brief 회원정보 추출
		 */
		public const int HSP_RESULT_CODE_GETMEMBERLISTCOUNT = 262174;

		/**
		 * @internal
		 * @brief 게임메이트 알림 전송
		 */
		public const int HSP_RESULT_CODE_SENDGAMEMATEEVENT = 262175;

		/// <summary>
		/// This pair, 262176 and 262177, belongs to the 0x40000 range that starts at 262145.
		/// </summary>
		public const int HSP_RESULT_CODE_GETFORWARDRELATIONLIST = 262176;

		public const int HSP_RESULT_CODE_GETBACKWARDRELATIONLIST = 262177;

		/**
		 * @internal
		 * @brief NEMO.GetPlayedGameFollowers에서 발생
		 */
		public const int HSP_RESULT_CODE_GETPLAYEDGAMEFOLLOWERS = 262178;

		/**
		 * @internal
		 * @brief NEMO.GetLatestLoginUsers에서 발생
		 */
		public const int HSP_RESULT_CODE_GETLATESTLOGINUSERS = 262179;

		/**
		 * @internal
		 * @brief NEMO.EconomyMgrImpl , 교환아이템 요청시 사용자 자신이라면 exception.
		 */
		public const int HSP_RESULT_CODE_EXCLUDEREQUESTERINFO = 262180;

		/**
		 * @internal
		 * @brief NEMO.EconomyMgrImpl , 교환아이템 요청시 해당 사용자가 이미 등록리스트에 있으면 exception.
		 */
		public const int HSP_RESULT_CODE_EXCLUDEALREADYINRELATIONLIST = 262181;

		/**
		 * @internal
		 * @brief NEMO.EconomyMgrImpl , 교환아이템 요청시 해당 사용자의 블럭리스트에 요청한 유저가 등록돼 있으면  exception.
		 */
		public const int HSP_RESULT_CODE_EXCLUDEBLOCKERLIST = 262182;

		/**
		 * @internal
		 * @brief NEMO.EconomyMgrImpl , 교환아이템 요청시 게임의 경우 havenum + wantnum 이 권장수치 초과되면 exception
		 */
		public const int HSP_RESULT_CODE_EXCLUDEEXCEEDINGLIST = 262183;

		/**
		 * @internal
		 * @brief LINE 서버에서 LINE AccessToken을 받아오지 못하였음
		 */
		public const int HSP_RESULT_CODE_GETLINEACCESSTOKEN = 262184;

		/**
		 * @internal
		 * @brief LINE friend list를 가져오지 못함
		 */
		public const int HSP_RESULT_CODE_GETLINEFRIENDLIST = 262185;

		/**
		 * @internal
		 * @brief msmService getNormalMsgList Exception
		 */
		public const int HSP_RESULT_CODE_GETNORMALMSGLIST = 327681;

		/**
		 * @internal
		 * @brief msgService GetNotiMsgList Exception
		 */
		public const int HSP_RESULT_CODE_GETNOTIMSGLIST = 327682;

		/**
		 * @internal
		 * @brief msgService GetNotiMsgList Exception
		 */
		public const int HSP_RESULT_CODE_INVALIDMESSAGEKIND = 327683;

		/**
		 * @internal
		 * @brief deleteNormalRecentMsg 쿼리 실행 실패 또는 내용 없을 경우 ResultCode
		 */
		public const int HSP_RESULT_CODE_DELETENORMALRECENTMSG = 327684;

		/**
		 * @internal
		 * @brief updateNormalMsgDeleted 쿼리 실행 실패 또는 내용 없을 경우 ResultCode
		 */
		public const int HSP_RESULT_CODE_UPDATENORMALMSGDELETED = 327685;

		/**
		 * @internal
		 * @brief insertMsgInbox 쿼리 실행 실패 또는 내용 없을 경우 ResultCode
		 */
		public const int HSP_RESULT_CODE_INSERTMSGINBOX = 327686;

		/**
		 * @internal
		 * @brief updateMsgInRecentBox 쿼리 실행 실패 또는 내용 없을 경우 ResultCode
		 */
		public const int HSP_RESULT_CODE_UPDATEMSGINRECENTBOX = 327687;

		/**
		 * @internal
		 * @brief SNS 푸시처리를 위한 sendServerPush 동기화 실패
		 */
		public const int HSP_RESULT_CODE_SENDSERVERPUSH = 327688;

		/**
		 * @internal
		 * @brief 일반메세지 상세 리스트 가져오기 쿼리 실행시 Exception
		 */
		public const int HSP_RESULT_CODE_GETNORMALMSGDETAILLIST = 327689;

		/**
		 * @internal
		 * @brief 알림메세지 상세 리스트 가져오기 쿼리 실행시 Exception
		 */
		public const int HSP_RESULT_CODE_GETNOTIMSGDETAILLIST = 327690;

		/**
		 * @internal
		 * @brief 쪽지 읽음 WAS 연동 쿼리 실행시 Exception
		 */
		public const int HSP_RESULT_CODE_UPDATEMSGREADLOG = 327691;

		/**
		 * @internal
		 * @brief 쪽지 읽음 WAS 요청 연동 쿼리 실행시 Exception
		 */
		public const int HSP_RESULT_CODE_GETMSGREADLOG = 327692;

		/**
		 * @internal
		 * @brief 쪽지 카운트 가져오기 쿼리 실행시 Exception
		 */
		public const int HSP_RESULT_CODE_GETNEWMSGCOUNT = 327693;

		/**
		 * @internal
		 * @brief 안읽음 알림 메시지 개수 가져오기 실패
		 */
		public const int HSP_RESULT_CODE_GETNEWNOTICECOUNT = 327694;

		/**
		 * @internal
		 * @brief 쪽지 보내는데 상대방이 나를 차단
		 */
		public const int HSP_RESULT_CODE_BLOCKEDUSER = 327696;

		/**
		 * @internal
		 * @brief 쪽지 받을 때, 내가 보낸이를 차단
		 */
		public const int HSP_RESULT_CODE_BLACKLISTUSER = 327697;

		/**
		 * @internal
		 * @brief 쪽지 내용이 25k 초과한 경우
		 */
		public const int HSP_RESULT_CODE_LONGMSG = 327698;

		/**
		 * @internal
		 * @brief 보낸 앱쪽지 ListCount 가져오기(SendersGameInfoList) Exception
		 */
		public const int HSP_RESULT_CODE_GETSENTGAMEMAILS = 327699;

		/**
		 * @internal
		 * @brief 보낸 앱쪽지 Count 가져오기(SendersGameInfoList) Exception
		 */
		public const int HSP_RESULT_CODE_GETSENTGAMEMAILSTOTALCOUNT = 327700;

		/**
		 * @internal
		 * @brief 받은 시전쪽지 List 가져오기(ReceiversGameInfoList) Exception
		 */
		public const int HSP_RESULT_CODE_GETRECEIVEDGAMEMAILS = 327701;

		/**
		 * @internal
		 * @brief 받은 시전쪽지 Count 가져오기(ReceiversGameInfoList) Exception
		 */
		public const int HSP_RESULT_CODE_GETRECEIVEDGAMEMAILSTOTALCOUNT = 327702;

		/**
		 * @internal
		 * @brief 시전쪽지 삭제 Exception
		 */
		public const int HSP_RESULT_CODE_DELETEGAMEMAIL = 327703;

		/**
		 * @internal
		 * @brief 시전쪽지 List 리턴하는 함수 Exception(전체,보낸,받은쪽지) 처리
		 */
		public const int HSP_RESULT_CODE_GETGAMEMAILLIST = 327704;

		/**
		 * @internal
		 * @brief 시전쪽지 Count 리턴하는 함수 Exception(전체,보낸,받은쪽지) 처리
		 */
		public const int HSP_RESULT_CODE_GETGAMEMAILTOTALCOUNT = 327705;

		/**
		 * @internal
		 * @brief 시전쪽지 수정하는 함수 Exception 처리
		 */
		public const int HSP_RESULT_CODE_MODIFYGAMEMAIL = 327712;

		/**
		 * @internal
		 * @brief LINE App Link Msg의 내용이 25k 초과한 경우
		 */
		public const int HSP_RESULT_CODE_LONG_LINEAPPLINKMSG = 327713;

		/**
		 * @internal
		 * @brief 게임별 보유업적 리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETACHIEVEINFOLIST = 393217;

		/**
		 * @internal
		 * @brief 게임별 보유업적 개수 조회
		 */
		public const int HSP_RESULT_CODE_GETACHIEVETOTAL = 393220;

		/**
		 * @internal
		 * @brief 게임별  보유업적 아이템 리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETACHIEVEITEMLIST = 393221;

		/**
		 * @internal
		 * @brief 전체게임별 보유업적 총합 리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETACHIEVETOTALOFALLGAME = 393222;

		/**
		 * @internal
		 * @brief 게임별  보유업적 총합 리스트 조회 w/ 그룹 ID
		 */
		public const int HSP_RESULT_CODE_GETACHIEVETOTALLIST = 393223;

		/**
		 * @internal
		 * @brief 전체게임별  보유업적 총합 리스트 조회 w/ 그룹 ID
		 */
		public const int HSP_RESULT_CODE_GETACHIEVETOTALLISTOFALLGAME = 393224;

		/**
		 * @internal
		 * @brief 랭킹 정보를 등록한다.
		 */
		public const int HSP_RESULT_CODE_SETRANKING = 458753;

		/**
		 * @internal
		 * @brief 랭킹 스키마 가져오기
		 */
		public const int HSP_RESULT_CODE_GETRANKINGSCHEMALIST = 458754;

		/**
		 * @internal
		 * @brief 게임번호별 메인 랭킹 정보 조회
		 */
		public const int HSP_RESULT_CODE_GETMAINRANKINGFORGAME = 458755;

		/**
		 * @internal
		 * @brief 랭킹 정보를 불러온다.
		 */
		public const int HSP_RESULT_CODE_GETRANKINGBYIDLIST = 458756;

		/**
		 * @internal
		 * @brief 전체 랭킹 정보를 불러온다.
		 */
		public const int HSP_RESULT_CODE_GETRANKINGLIST = 458757;

		/**
		 * @internal
		 * @brief 동일지역의 전체 랭킹을 조회한다.
		 */
		public const int HSP_RESULT_CODE_GETGROUPRANKINGLIST = 458758;

		/**
		 * @internal
		 * @brief 아이디값을 통해 랭킹 정보를 불러온다.
		 */
		public const int HSP_RESULT_CODE_GETRANKINGBYID = 458759;

		/**
		 * @internal
		 * @brief 사용자의 ID를 기준으로 전후 랭킹 리스트를 불러온다.
		 */
		public const int HSP_RESULT_CODE_GETRANKINGLISTONUSER = 458760;

		/**
		 * @internal
		 * @brief 기본 랭킹의 스키마 정보를 조회한다.
		 */
		public const int HSP_RESULT_CODE_GETDEFAULTRANKING = 458761;

		/**
		 * @internal
		 * @brief 친구 랭킹리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETFRIENDRANKINGLIST = 458762;

		/// <summary>
		/// 458763 and 458764 belong to the ranking range, which starts at 458753 (0x70001). After
		/// 458766 the numbering skips 458767.
		/// </summary>
		public const int HSP_RESULT_CODE_NORANKINGSCHEMA = 458763;

		public const int HSP_RESULT_CODE_WRONGRANKINGINPUT = 458764;

		/**
		 * @internal
		 * @brief 닉네임이 등록된 사람을 기준으로 좌우로 3명 정보를 반환한다. 
		 */
		public const int HSP_RESULT_CODE_GETRANKINGLISTNEARMEMBER = 458765;

		/**
		 * @internal
		 * @brief 메인랭킹의 랭킹리스트정보를 반환한다.
		 */
		public const int HSP_RESULT_CODE_GETRANKINGLISTBYRANKINGKEY = 458766;

		/**
		 * @internal
		 * @brief 친구 랭킹리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETFRIENDRANKINGLISTBYRANKINGKEY = 458768;

		/**
		 * @internal
		 * @brief 매치 생성
		 */
		public const int HSP_RESULT_CODE_CREATEMATCH = 524289;

		/**
		 * @internal
		 * @brief 현재 유효한 매치 정보 획득
		 */
		public const int HSP_RESULT_CODE_GETMATCH = 524290;

		/**
		 * @internal
		 * @brief Room에 멤버 정보 Insert
		 */
		public const int HSP_RESULT_CODE_INSERTMATCHMEMBER = 524291;

		/**
		 * @internal
		 * @brief 조건에 맞는 매치 찾기
		 */
		public const int HSP_RESULT_CODE_FINDMATCH = 524292;

		/**
		 * @internal
		 * @brief 매치의 멤버 정보 획득
		 */
		public const int HSP_RESULT_CODE_GETMATCHMEMBER = 524293;

		/**
		 * @internal
		 * @brief 매치의 멤버 정보 설정
		 */
		public const int HSP_RESULT_CODE_SETMATCHMEMBER = 524294;

		/**
		 * @internal
		 * @brief 릴리즈 게임클라이언트 정보리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETRELEASEDGAMECLIENTLIST = 589825;

		/**
		 * @internal
		 * @brief 서비스중인 게임클라이언트 정보리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETSVCGAMECLIENTLIST = 589826;

		/**
		 * @internal
		 * @brief 게임리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETGAMEINFOLIST = 589827;

		/**
		 * @internal
		 * @brief 특정 게임정보리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETGAMEINFOLISTBYGAMENO = 589828;

		/**
		 * @internal
		 * @brief 게임클라이언트 버전 조회
		 */
		public const int HSP_RESULT_CODE_GETGAMECLIENTVERSION = 589829;

		/**
		 * @internal
		 * @brief 게임리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETRELEASEDGAMELIST = 589830;

		/**
		 * @internal
		 * @brief 게임마켓 URL 리스트 조회
		 */
		public const int HSP_RESULT_CODE_GETMARKETURLLIST = 589831;

		/**
		 * @internal
		 * @brief 게임의 HSP 접속 여부 조회
		 */
		public const int HSP_RESULT_CODE_GETHSPCONNECTION = 589832;

		/**
		 * @internal
		 * @brief 아이템 지급
		 */
		public const int HSP_RESULT_CODE_DELIVERITEM = 589833;

		/**
		 * @internal
		 * @brief An error occured in file access
		 */
		public const int HSP_RESULT_CODE_PUSHSYSTEM = 1048577;

		/**
		 * @internal
		 * @brief Failed to load the specified plist
		 */
		public const int HSP_RESULT_CODE_PUSHLOADFAIL = 1048578;

		/**
		 * @internal
		 * @brief Failed to read the received file
		 */
		public const int HSP_RESULT_CODE_PUSHREADFAIL = 1048579;

		/**
		 * @internal
		 * @brief Mamory allocation failure
		 */
		public const int HSP_RESULT_CODE_PUSHALLOCFAIL = 1048580;

		/**
		 * @internal
		 * @brief A database error has occured.
		 */
		public const int HSP_RESULT_CODE_PUSHDATABASE = 1048581;

		/**
		 * @internal
		 * @brief There is no recipient id sent
		 */
		public const int HSP_RESULT_CODE_PUSHSERVICEID = 1048582;

		/// <summary>
		/// These belong to the push range, which starts at 1048577 (0x100001).
		/// </summary>
		public const int HSP_RESULT_CODE_PUSHINVALIDVALUE = 1048583;

		/// <summary>
		/// This is the last push code shown; the social codes that follow start at 1114113.
		/// </summary>
		public const int HSP_RESULT_CODE_PUSHSENDINFONOTEXIST = 1048584;

		/**
		 * @internal
		 * @brief same proposal id
		 */
		public const int HSP_RESULT_CODE_SOCIALDUPLICATED = 1114113;

		/**
		 * @internal
		 * @brief NULL state for Proposal.Code, Proposal.Msg, Proposal.Memo or invalid value in Proposal.Memo
		 */
		public const int HSP_RESULT_CODE_SOCIALINVALIDPROPOSAL = 1114114;

		/**
		 * @internal
		 * @brief Not Found Result for SnsMsgInfoID
		 */
		public const int HSP_RESULT_CODE_SOCIALINVALIDMSGID = 1179645;

		/**
		 * @internal
		 * @brief If an exception occurs while querying DB
		 */
		public const int HSP_RESULT_CODE_SOCIALDB = 1179646;

		/**
		 * @internal
		 * @brief If an internal problem occurs while operating sns
		 */
		public const int HSP_RESULT_CODE_SOCIALINTERNAL = 1179647;

		/** @ingroup COIN
		 * @brief Coin Result Code */
		/* add coin */
		// invalid target memberno
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_TARGETMEMBERNO = 1245201;
		// invalid item
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_ITEM = 1245202;
		// not enough blance
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_NOT_ENOUGH_BALANCE = 1245203;
		// invalid item type code
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_ITEMTYPECODE = 1245204;
		// invalid argument
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_ARGUMENT = 1245205;
		// CheckBalance error
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_CHECKBLANCE = 1245206;
		// invalid check sum
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_CHECKSUM = 1245207;
		// duplicated request
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_DUPLICATED_REQUEST = 1245208;
		// remove free coin failed
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_REMOVE_FREECOIN_FAILED = 1245209;
		// not enough coin
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_NOT_ENOUGH_COIN = 1245210;
		// add free coin failed
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_ADD_FREECOIN_FAILED = 1245211;
		// invalid coin type code
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_INVALID_COINTYPECODE = 1245212;
		// unknown error
		public const int HSP_RESULT_CODE_COIN_ADDCOIN_UNKNOWN = 1245200;
		/* get coin balance */
		// invalid target memberno
		public const int HSP_RESULT_CODE_COIN_GETBALANCE_INVALID_TARGETMEMBERNO = 1245233;
		// invalid argument
		public const int HSP_RESULT_CODE_COIN_GETBALANCE_INVALID_ARGUMENT = 1245234;
		// invalid coin type code
		public const int HSP_RESULT_CODE_COIN_GETBALANCE_INVALID_COINTYPECODE = 1245235;
		// unknown error
		public const int HSP_RESULT_CODE_COIN_GETBALANCE_UNKNOWN = 1245232;
		/* get coin balance2*/
		// invalid target memberno
		public const int HSP_RESULT_CODE_COIN_GETBALANCE2_INVALID_TARGETMEMBERNO = 1245249;
		// invalid argument
		public const int HSP_RESULT_CODE_COIN_GETBALANCE2_INVALID_ARGUMENT = 1245250;
		// invalid coin type code
		public const int HSP_RESULT_CODE_COIN_GETBALANCE2_INVALID_COINTYPECODE = 1245251;
		// unknown error
		public const int HSP_RESULT_CODE_COIN_GETBALANCE2_UNKNOWN = 1245248;
		/* coin histroy */
		// invalid target memberno
		public const int HSP_RESULT_CODE_COIN_COINHISTROY_INVALID_TARGETMEMBERNO = 1245265;
		// invalid argument
		public const int HSP_RESULT_CODE_COIN_COINHISTROY_INVALID_ARGUMENT = 1245266;
		// invalid coin type code
		public const int HSP_RESULT_CODE_COIN_COINHISTROY_INVALID_COINTYPECODE = 1245267;
		// unknown error
		public const int HSP_RESULT_CODE_COIN_COINHISTROY_UNKNOWN = 1245264;

		/** @ingroup HSP_PAYMENT
		 * @brief Common result codes of PAYMENT domain */
		// Product Request는 Invaild한 identifier로 요청했습니다.
		public const int HSP_RESULT_CODE_PAYMENT_PRODUCT_REQUEST_INVALID_IDENTIFIER = 524290;
		// 해당 결제 플랫폼에 로그인을 하지 않았습니다.
		public const int HSP_RESULT_CODE_PAYMENT_NOT_LOGGED_IN = 524292;
		// 이전 결제 과정이 끝나지 않았습니다.
		public const int HSP_RESULT_CODE_PAYMENT_TRANSACTION_IS_NOT_FINISHED_YET = 524293;
		// Seller Key Unknown
		public const int HSP_RESULT_CODE_PAYMENT_SK_UNKNOWN = 524294;
		// Seller Key Client Invalid
		public const int HSP_RESULT_CODE_PAYMENT_SK_CLIENT_INVALID = 524295;
		// 사용자가 결제창을 Cancel
		public const int HSP_RESULT_CODE_PAYMENT_SK_PAYMENT_CANCELLED = 524296;
		// SK가 유효하지 않습니다.
		public const int HSP_RESULT_CODE_PAYMENT_SK_INVALID = 524297;
		// SK가 해당 기기의 결제 서비스를 허락하지 않았습니다.
		public const int HSP_RESULT_CODE_PAYMENT_SK_DEVICE_NOT_ALLOWED = 524298;
		// Confirm Order Fail
		public const int HSP_RESULT_CODE_PAYMENT_CONFIRM_ORDER_FAIL = 524300;
		// SK가 결제 과정에서 Timeout
		public const int HSP_RESULT_CODE_PAYMENT_SK_TIMEOUT = 524301;
		// User Not Allow to Purchase
		public const int HSP_RESULT_CODE_PAYMENT_USER_NOT_ALLOW_TO_PURCHASE = 524302;
		// App Store 결제에 실패했습니다.
		public const int HSP_RESULT_CODE_PAYMENT_APPSTORE_PAYMENT_FAILED = 524303;
		// App Store가 점검중입니다.
		public const int HSP_RESULT_CODE_PAYMENT_APPSTORE_UNDER_MAINTENANCE = 524304;
		
		/* From Common payment module error code */
		// Api Parameter 참조 에러.
		public const int HSP_RESULT_CODE_PAYMENT_COM_MANDATOR_PARA = 655361;
		// 상품실행자 Product 정보 체크 실패.
		public const int HSP_RESULT_CODE_PAYMENT_COM_CHECK_PRODUCT = 655362;
		// 로컬 플랫폼 Tx정보 참조 실패.
		public const int HSP_RESULT_CODE_PAYMENT_COM_SELECT_TX = 655363;
		// 모듈수행 관련 Unexpected Error.
		public const int HSP_RESULT_CODE_PAYMENT_COM_UNEXPECTED = 655364;
		// 결제 관련 DB Error.
		public const int HSP_RESULT_CODE_PAYMENT_COM_DB = 655365;
		
		/* From PRP result code */
		//결제대행사와의 통신장애
		public const int HSP_RESULT_CODE_PAYMENT_PRP_GATEWAY_ERROR = 655617;
		// 부모미동의
		public const int HSP_RESULT_CODE_PAYMENT_PRP_PARENT_AGREE = 655618;
		// 결제미동의
		public const int HSP_RESULT_CODE_PAYMENT_PRP_PAYMENT_AGREE = 655619;
		// 결제한도초과
		public const int HSP_RESULT_CODE_PAYMENT_PRP_OVER_LIMIT = 655620;
		// 통신장애
		public const int HSP_RESULT_CODE_PAYMENT_PRP_NETWORK = 655621;
		
		/* ITM result code */
		// ITMGr 잘못된 결제모듈ID
		public const int HSP_RESULT_CODE_PAYMENT_ITM_ABNOMAL_RECEIPT = 655873;
		// ITMGr_ Receipt NULL 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_NULLL_RECEIPT = 717314;
		// 게임 상품정보 불일치 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_VERIFY_PRODINFO = 655875;
		// 약관 동의 네트워크 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_VERIFY_NETWORK = 717316;
		// 알림 요청 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_BILLING_NOTI = 717317;
		// GIVEITEM_ 서비스 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_GIVEITEM = 717318;
		// GIVEITEM_ 네트워크 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_GIVEITEM_NETWORK = 717319;
		// GIVEITEM_ 기타 에러
		public const int HSP_RESULT_CODE_PAYMENT_ITM_GIVEITEM_ETC = 717320;
		
		/* Item Module return code */
		// 재시도 횟수 제한 초과
		public const int HSP_RESULT_CODE_PAYMENT_ITM_RETRY_LIMIT_END = 717567;
		
		/** @ingroup CGP
		 * @brief CGP result code */
		/**
		 * @internal
		 * @brief CGP launching failed
		 */
		public const int HSP_RESULT_CODE_CGP_LAUNCHING_FAILED = 589825;

		/**
		 * @internal
		 * @brief HSP login required
		 */
		public const int HSP_RESULT_CODE_CGP_HSP_LOG_IN_REQUIRED = 589826;

		/**
		 * @internal
		 * @brief The server response is not properly
		 */
		public const int HSP_RESULT_CODE_CGP_SERVER_RESPONSE_NOT_PROPERLY = 589827;

		/** @ingroup ME2DAY
		 * @brief Result codes for ME2DAY service */
		public const int HSP_RESULT_CODE_ME2DAY_GETAUTHURLFAILED = 268500993;

		/// <summary>
		/// Each ME2DAY code is one more than the previous one, starting from 268500993.
		/// </summary>
		public const int HSP_RESULT_CODE_ME2DAY_GETFULLAUTHTOKENFAILED = 268500994;

		public const int HSP_RESULT_CODE_ME2DAY_GETFRIENDSFAILED = 268500995;

		public const int HSP_RESULT_CODE_ME2DAY_GETPROFILEFAILED = 268500996;

		/// <summary>
		/// HSP_RESULT_CODE_UILAUNCHER_ below carries the same value, 268500997, so only the domain
		/// tells these two apart.
		/// </summary>
		public const int HSP_RESULT_CODE_ME2DAY_CREATEPOSTFAILED = 268500997;

		/** @ingroup UILAUNCHER
		 * @brief UILAUNCHER result codes */
		// You need to login. To use some specific API like javascript. you need to login first .
		public const int HSP_RESULT_CODE_UILAUNCHER_ = 268500997;
	}

	/// <summary>
	/// Callback for RequestResultPageURL. It receives the address text together with a result for
	/// the request, and the callback is looked up through sHandlerMap by the handler number.
	/// </summary>
	public interface HSPRequestResultPageURLCB {
		/// <summary>
		/// The url argument should be read together with result.IsSuccess. This interface does not
		/// say what url holds when the request failed.
		/// </summary>
		void OnResultPageURLReceive(string url, HSPResult result);
	}

}
