/// <summary>
/// Static front for native payment calls, with no state of its own. Initialize and Uninitialize
/// forward directly to native code. Redeem and Purchase register the optional callback in the
/// controller's shared handler map under a fresh handler number and pass that number to native
/// code, which reports the outcome later through HSPRedeemCB or HSPPurchaseCB.
/// </summary>
public class HSPPayment {
	
	public static void Initialize() {
		HSPUnityPlugin.Log("[HSPPayment] Initialize");
		HSPUnityPluginController.hsp_payment_initialize();
	}

	public static void Uninitialize() {
		HSPUnityPlugin.Log("[HSPPayment] Uninitialize");
		HSPUnityPluginController.hsp_payment_uninitialize();
	}

	public static void Redeem(string code, HSPRedeemCB callback) {
		HSPUnityPlugin.Log("[HSPPayment] Redeem");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_payment_redeem(code, thisCallbackNum);
	}

	/// <summary>
	/// Unlike Redeem, this returns the native call's boolean at once; the purchase outcome itself
	/// still arrives later through OnPurchase when a callback was registered.
	/// </summary>
	public static bool Purchase(string productId, HSPPurchaseCB callback) {
		HSPUnityPlugin.Log("[HSPPayment] Purchase");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		return HSPUnityPluginController.hsp_payment_purchase(productId, thisCallbackNum);
	}

	/// <summary>
	/// Same flow as above, but it also passes a receiving member number through a separate native
	/// entry point.
	/// </summary>
	public static bool Purchase(string productId, long receiverMemberNo, HSPPurchaseCB callback) {
		HSPUnityPlugin.Log("[HSPPayment] Purchase");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		return HSPUnityPluginController.hsp_payment_purchase2(productId, receiverMemberNo, thisCallbackNum);
	}

	public static bool ClosePaymentService() {
		HSPUnityPlugin.Log("[HSPPayment] ClosePaymentService");
		return HSPUnityPluginController.hsp_payment_closePaymentService();
	}

	// HSPPurchaseCB
	public interface HSPPurchaseCB {
		void OnPurchase(HSPResult result);
	}

	// HSPRedeemCB
	public interface HSPRedeemCB {
		void OnRedeem(HSPResult result);
	}

}
