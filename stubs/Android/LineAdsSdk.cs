// Stand-in for the Java side of the LINE Ads SDK (com.linecorp.ads.sdk.android.LineAdsSdk and CrossPromotion), reached by
// LineAdsSdkAndroid. Connecting succeeds, but the ad server has no ads: no offerwall, cross promotions fail to load, and
// install/action reports are not sent.
using System;
using UnityEngine;

namespace JavaSide
{
    [JavaClass("com.linecorp.ads.sdk.android.LineAdsSdk")]
    public sealed class LineAdsSdk
    {
        static readonly LineAdsSdk sdk = new LineAdsSdk();

        public bool debug;

        public static LineAdsSdk getInstance() { return sdk; }

        public void requestConnect(object activity, string securityKey, string appId, string userId, AndroidJavaRunnable handler)
        {
            if (handler != null) handler();
        }

        public bool validOfferwall(string publisherId) { return false; }
        public bool openOfferwall(string mId, string publisherId, int orientation) { return false; }
        public bool requestInstall(string mId) { return false; }
        public bool requestAction(string mId, string action) { return false; }
        public bool deleteQueue() { return true; }
    }

    [JavaClass("com.linecorp.ads.sdk.android.CrossPromotion")]
    public sealed class CrossPromotion
    {
        readonly AndroidJavaProxy listener;
        string identifier;

        public CrossPromotion(object activity, string mId, string publisherId, int orientation, AndroidJavaProxy listener)
        {
            this.listener = listener;
        }

        public void setIdentifier(string id) { identifier = id; }
        public string getIdentifier() { return identifier; }
        public bool getIsReady() { return false; }
        public void presentFrom(object activity) { }

        public void load()
        {
            if (listener != null) listener.Invoke("onLoadFail", new object[] { this, "no ads" });
        }
    }
}
