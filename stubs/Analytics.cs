// Stand-ins for the analytics services (Flurry, Firebase, Fabric Answers, Google Analytics): none can be
// reached here, so each call logs what it would send.
using System.Threading.Tasks;
using UnityEngine;

namespace FlurryAnalytics {
    public static class FlurryAndroid {
        public static void SetLogEnabled(bool enabled) { Debug.Log("Flurry (Android): log enabled " + enabled); }
        public static void SetReportLocation(bool report) { Debug.Log("Flurry (Android): report location " + report); }
    }

    public static class FlurryIOS {
        public static void SetDebugLogEnabled(bool enabled) { Debug.Log("Flurry (iOS): debug log enabled " + enabled); }
    }

    public class Flurry {
        public static Flurry Instance { get; } = new Flurry();
        public void StartSession(string iOSApiKey, string androidApiKey) {
            Debug.Log("Flurry: start session (iOS key '" + iOSApiKey + "', Android key '" + androidApiKey + "')");
        }
    }
}

namespace Firebase {
    /// <summary>
    /// Declares only two statuses; Firebase's real DependencyStatus has several more Unavailable
    /// values.
    /// </summary>
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp {
        /// <summary>
        /// Returns an already finished task that always reports Available. Firebase's real check
        /// runs asynchronously and can report missing or outdated dependencies.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Analytics {
    public static class FirebaseAnalytics {
        public const string EventLogin = "login";
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("Firebase: analytics collection enabled " + enabled); }
        public static void LogEvent(string name) { Debug.Log("Firebase: event '" + name + "'"); }
    }
}

namespace Fabric.Answers {
    public static class Answers {
        public static void LogPurchase(decimal? price, string currency, bool success, string itemName) {
            Debug.Log(string.Format("Fabric Answers: purchase '{0}' {1} {2} success {3}", itemName, price, currency, success));
        }
    }
}

public class ItemHitBuilder {
    internal string name, sku, currencyCode;
    internal double price;
    public ItemHitBuilder SetName(string value) { name = value; return this; }
    public ItemHitBuilder SetSKU(string value) { sku = value; return this; }
    public ItemHitBuilder SetPrice(double value) { price = value; return this; }
    public ItemHitBuilder SetCurrencyCode(string value) { currencyCode = value; return this; }
}

public class GoogleAnalyticsV4 : MonoBehaviour {
    public void StartSession() { Debug.Log("Google Analytics: start session"); }
    public void LogItem(ItemHitBuilder builder) {
        Debug.Log(string.Format("Google Analytics: item '{0}' sku '{1}' {2} {3}", builder.name, builder.sku, builder.price, builder.currencyCode));
    }
}
