using System;

/// <summary>
/// Every member of this class forwards to LineAdsSdkAndroid. The Internal methods exist for
/// LASCrossPromotion and take the whole object, so a null crossPromotion fails at the field access.
/// </summary>
public class LineAdsSdk
{
    /// <summary>
    /// A set of values that specify the orientation to present the offerwall.
    /// </summary> 
    [Obsolete("OfferwallOrientation is deprecated, please use LineAdsSdk.Orientation enum instead.")]
    public enum OfferwallOrientation
    {
        /// <summary>
        /// The device is in portrait mode
        /// </summary>
        Portrait = 1,
        /// <summary>
        /// The device is in portrait mode but upside down
        /// </summary>
        PortraitUpsideDown = 2,
        /// <summary>
        /// The device is in landscape mode with the top of the device on the users left side
        /// </summary>
        LandscapeLeft = 4,
        /// <summary>
        /// The device is in landscape mode with the top of the device on the users right side
        /// </summary>
        LandscapeRight = 8,
        /// <summary>
        /// The device is in landscape mode
        /// </summary>
        Landscape = 12//LandscapeLeft | LandscapeRight
    }

    /// <summary>
    /// A set of values that apply to both cross-promotion and offerwall. Specify the orientation to present the in-app unit.
    /// </summary> 
    public enum Orientation
    {
        /// <summary>
        /// The device is in portrait mode
        /// </summary>
        Portrait = 1,
        /// <summary>
        /// The device is in portrait mode but upside down
        /// </summary>
        PortraitUpsideDown = 2,
        /// <summary>
        /// The device is in landscape mode with the top of the device on the users left side
        /// </summary>
        LandscapeLeft = 4,
        /// <summary>
        /// The device is in landscape mode with the top of the device on the users right side
        /// </summary>
        LandscapeRight = 8,
        /// <summary>
        /// The device is in landscape mode
        /// </summary>
        Landscape = 12//LandscapeLeft | LandscapeRight
    }

    /// <summary>
    /// Return if all load is done.
    /// </summary> 
    public static bool isLoadFinish
    {
        get { return LineAdsSdkAndroid.isLoadFinish; }
        // The setter writes straight through to LineAdsSdkAndroid. Nothing here checks the value
        // against actual load state.
        set { LineAdsSdkAndroid.isLoadFinish = value; }
    }

    /// <summary>
    /// Return and set the debug mode.
    /// </summary> 
    public static bool debug
    {
        get { return LineAdsSdkAndroid.debug; }
        set { LineAdsSdkAndroid.debug = value; }
    }

    /// <summary>
    /// Connect to LINE Ads Platform and preload CrossPromotion and Offerwall banners. Call this method before use offerwall module.
    /// </summary> 
    /// <param name='securityKey'>Security key given by LINE Ads Platform.</param>
    /// <param name='appId'>App id given by LINE Ads Platform.</param>
    /// <param name='userId'>User id given by developers. Only server callbacks. Can be null;</param>
    /// <param name='handler'>Called when connect completed.</param>
    public static void RequestConnect(string securityKey, string appId, string userId, Action handler)
    {
        LineAdsSdkAndroid.RequestConnect(securityKey, appId, userId, handler);
    }

    /// <summary>
    /// Determine if the Offerwall is available to present.
    /// </summary> 
    /// <param name="publisherId">Publisher ID of the associated ad unit that the Offerwall displays for.</param>
    public static bool ValidOfferwall(string publisherId)
    {
        return LineAdsSdkAndroid.ValidOfferwall(publisherId);
    }

    /// <summary>
    /// Present an ad unit using the specified unit id and orientation.
    /// </summary>
    public static bool OpenOfferwall(string publisherId, Orientation orientation = Orientation.Portrait)
    {
        // A single string is taken as publisherId, with mId null. OpenOfferwall("a", "b") resolves
        // to the overload below, with "a" as mId.
        return OpenOfferwall(null, publisherId, orientation);
    }

    /// <summary>
    /// Present an ad unit using the specified unit id and orientation.
    /// </summary>
    public static bool OpenOfferwall(string mId, string publisherId, Orientation orientation = Orientation.Portrait)
    {
        return LineAdsSdkAndroid.OpenOfferwall(mId, publisherId, orientation);
    }

    /// <summary>
    /// Request Install Conversion event to LINE Ads Platform.
    /// </summary> 
    public static bool RequestInstall()
    {
        // Sends the install conversion with a null mId.
        return RequestInstall(null);
    }

    /// <summary>
    /// Request Install Conversion event to LINE Ads Platform.
    /// </summary> 
    public static bool RequestInstall(string mId)
    {
        return LineAdsSdkAndroid.RequestInstall(mId);
    }

    /// <summary>
    /// Request arbitrary Conversion event to LINE Ads Platform.
    /// </summary> 
    public static bool RequestAction(string action)
    {
        // A single string is the action name, and mId is null.
        return RequestAction(null, action);
    }

    /// <summary>
    /// Request arbitrary Conversion event to LINE Ads Platform.
    /// </summary> 
    public static bool RequestAction(string mId, string action)
    {
        return LineAdsSdkAndroid.RequestAction(mId, action);
    }

    /// <summary>
    /// Delete All Pending Requests.
    /// </summary> 
    public static bool DeleteQueue()
    {
        return LineAdsSdkAndroid.DeleteQueue();
    }

    public static void LoadCrossPromotionInternal(LASCrossPromotion crossPromotion)
    {
        LineAdsSdkAndroid.LoadCrossPromotion(crossPromotion.mId, crossPromotion.publisherId, crossPromotion.orientation, crossPromotion.identifier);
    }

    public static void PresentCrossPromotionInternal(LASCrossPromotion crossPromotion)
    {
        // Only the identifier is passed here. The mId, publisherId and orientation are sent only
        // by LoadCrossPromotion under that same identifier, so Present depends on an earlier Load
        // with it.
        LineAdsSdkAndroid.PresentCrossPromotion(crossPromotion.identifier);
    }

    public static bool GetIsReadyInternal(LASCrossPromotion crossPromotion)
    {
        // This reads native state on every call, and nothing is cached on this side.
        return LineAdsSdkAndroid.GetCrossPromotionIsReady(crossPromotion.identifier);
    }

    /// <summary>
    /// Present an ad unit using the specified unit id and orientation.
    /// </summary>
    public static bool OpenOfferwall(string mId, string publisherId, OfferwallOrientation orientation)
    {
        // The cast keeps the number, so both orientation enums must hold matching values.
        // OfferwallOrientation.Landscape (12) becomes Orientation.Landscape (12), which is
        // LandscapeLeft 4 | LandscapeRight 8.
        return LineAdsSdkAndroid.OpenOfferwall(mId, publisherId, (LineAdsSdk.Orientation)orientation);
    }

    /// <summary>
    /// Present an ad unit using the specified unit id and orientation.
    /// </summary>
    public static bool OpenOfferwall(string publisherId, OfferwallOrientation orientation)
    {
        // This goes through the Orientation overload after the same numeric cast, with mId null.
        return OpenOfferwall(null, publisherId, (LineAdsSdk.Orientation)orientation);
    }

}
