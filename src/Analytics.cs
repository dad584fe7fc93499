/*
 * Starts analytics sessions for Flurry, Google Analytics and Firebase when the component starts,
 * then sends in-app purchases to Firebase, Fabric Answers and Google Analytics. Flurry and Google
 * Analytics start at once when their serialized references are set. Firebase starts only after its
 * asynchronous dependency check reports the dependencies as available. The hasInitializedFirebase
 * flag is the state shared between that callback and LogPurchase, so a purchase logged before
 * Firebase is ready skips Firebase but still reaches the other providers.
 */
using UnityEngine;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using FlurryAnalytics;
using Firebase;
using Firebase.Analytics;

[SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
public class Analytics : MonoBehaviour {
    [SerializeField]
    private PlatformKeys flurryKeys;
    [SerializeField]
    private GoogleAnalyticsV4 googleAnalytics;
    /// <summary>
    /// Set only by InitializeFirebase; while it is false, LogPurchase leaves Firebase out.
    /// </summary>
    private bool hasInitializedFirebase;

    void Start() {
        // Set our loggers before we start the session.
        hasInitializedFirebase = false;
        FlurryAndroid.SetLogEnabled(true);
        FlurryAndroid.SetReportLocation(false);
        FlurryIOS.SetDebugLogEnabled(true);

        // Ensure that keys are specified before attempting to log session.
        if (flurryKeys) {
            string iOSKey = flurryKeys.GetiOSKey();
            string androidKey = flurryKeys.GetAndroidKey();
            Flurry.Instance.StartSession(iOSKey, androidKey);
        }
        else {
            UnityEngine.Debug.LogWarning("Flurry Keys not found in Analytics module!");
        }

        if (googleAnalytics) {
            googleAnalytics.StartSession();
            UnityEngine.Debug.Log("Google Analytics: Session started!");
        }

        // Check that all the dependencies for Firebase to function is available
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            // Any status other than Available leaves Firebase uninitialised for the life of this
            // component, since nothing here runs the check again.
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available) {
                InitializeFirebase();
            }
            else {
                UnityEngine.Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });

    }

    void InitializeFirebase() {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        // Log a test event Firebase
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);

        // Set last, after collection is enabled and the login event is sent, so LogPurchase calls
        // Firebase only once collection is on.
        hasInitializedFirebase = true;
    }

    /// <summary>
    /// Each provider has its own try block, so an exception from one only logs a warning and the
    /// remaining providers still record the purchase. Firebase receives the event name alone,
    /// without product, price or currency.
    /// </summary>
    public void LogPurchase(string productID, decimal price, string isoCode) {
        // Log the event with Firebase
        try {
			if (hasInitializedFirebase) {
                FirebaseAnalytics.LogEvent (FirebaseAnalytics.EventEcommercePurchase);
            }

        } catch(System.Exception e) {
            UnityEngine.Debug.LogWarningFormat("Analytics 'Firebase' failed to log ecommerce_purchase - '{0}'", e.Message);
        }

        // Log using Fabric Answers
        try {
            Fabric.Answers.Answers.LogPurchase(price, isoCode, true, productID);

        }  catch(System.Exception e) {
            UnityEngine.Debug.LogWarningFormat("Analytics 'Fabric.Answers' failed to log ecommerce_purchase - '{0}'", e.Message);
        }

        // Log using Google Analytics
        if (googleAnalytics) {
            try {
                var hitBuilder = new ItemHitBuilder();
                // For productID "gems_10" the item is named "IAP:gems_10" with SKU "gems_10"; the
                // decimal price is cast to double for SetPrice.
                hitBuilder.SetName("IAP:"+productID).SetSKU (productID);
                hitBuilder.SetPrice ((double) price).SetCurrencyCode (isoCode);
                googleAnalytics.LogItem (hitBuilder);

            }  catch(System.Exception e) {
                UnityEngine.Debug.LogWarningFormat("Analytics 'GoogleAnalytics' failed to log ecommerce_purchase - '{0}'", e.Message);
            }
        }
    }
}
