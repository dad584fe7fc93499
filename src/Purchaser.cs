using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

using Utility;

/// <summary>
/// Singleton bridge to Unity IAP. All products are non-consumable. Unlock state is stored through
/// StorageHelper with the product ID as key, and the all-products key implies every section.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {
    /** Delegates **/

    public delegate void OnPurchasesRestored(bool wasSuccessful);

    /** Exposed to inspector fields **/

    public ProductIdList productIds;
    public Analytics analytics;
    public UnityEvent OnPurchaseSuccessfulEvent;
    public UnityEvent OnPurchaseUnsuccessfulEvent;

    /** Private instance variables **/
    IStoreController m_StoreController;
    IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Ad removal is recorded only when this ID is also in productIds.productIds. Owning all
    /// products does not set this key.
    /// </summary>
    private string adBlockID = "remove_ads";

    private string currentProductId;

    void Awake() {
        // Cleared on every Awake. Only OnInitializeFailed sets it.
        InitializationFailed = false;

        // A second instance logs an error but still replaces Instance, so the last Purchaser to
        // awake wins.
        if (Instance != null) {
            Debug.LogError("More than one instance exists of " + GetType().Name);
        }

        // Set the singleton instance
        Instance = this;
    }

    // Start is called before the first frame update
    void Start() {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null) {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Does nothing once both store references are set. Initialization is asynchronous, so calling
    /// again before OnInitialized arrives starts another attempt.
    /// </summary>
    public void InitializePurchasing() {
        // If we have already connected to Purchasing ...
        if (IsInitialized()) {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product for each product id we are going to be using
        foreach (var productId in productIds.productIds) {
            builder.AddProduct(productId, ProductType.NonConsumable);
        }
        // Also add a product for the all products item
        builder.AddProduct(productIds.allProductsId, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    public bool IsInitialized() {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProduct(string productId) {
        currentProductId = productId;
        BuyProductID(currentProductId);
    }

    /// <summary>
    /// Failures here only log. Neither purchase event fires.
    /// </summary>
    void BuyProductID(string productId) {
        // If Purchasing has been initialized ...
        if (IsInitialized()) {
            // ... look up the Product reference with the general product identifier and the Purchasing
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ...
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            } else {
                // ... report the product look-up failure situation
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } else {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases(OnPurchasesRestored callback) {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized()) {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Invoked synchronously, before RestorePurchases returns.
            callback.Invoke(false);
            return;
        }

        // If we are running on an Apple device ...
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // Reports true even when result is false. Restored products arrive separately
                // through ProcessPurchase.
                callback.Invoke(true);
            });
        } else {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            callback.Invoke(false);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // IsInitialized becomes true only once both references below are set.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        // Stays true until the next Awake. InitializePurchasing can still be called again.
        InitializationFailed = true;
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        // Every path returns Complete, so the store does not deliver this transaction again.
        // Unlocks are therefore saved to PlayerPrefs before returning.
        bool purchaseSuccessful = false;

        // Check if purchase was for one of the individual section products we set up
        foreach (var productId in productIds.productIds) {
            // Ordinal comparison: IDs must match exactly, including case.
            if (string.Equals(args.purchasedProduct.definition.id, productId, StringComparison.Ordinal)) {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                // Unlock Section.
                StorageHelper.SetBool(productId, true);
                // Saved right away, before any listener or section code runs.
                PlayerPrefs.Save();

                // Listeners run before the matching section refreshes its state.
                OnPurchaseSuccessfulEvent.Invoke();
                purchaseSuccessful = true;

                Debug.Log("IsAdBlockPurchase: " + (productId == adBlockID));
                if (productId == adBlockID) {
                    Debug.Log("PurchasedAdBlock(): " + PurchasedAdBlock());
                }

                // Check overlay for locked section that has been unlocked and call check on it
                LockedSection section = LockedSection.allLockedSections.Find(p => p != null && p.GetSectionId() == productId);
                if (section != null) {
                    section.CheckLockedState();
                    Debug.Log("ProcessPurchase: Updated lockedSection: " + productId);
                }

                if (analytics) {
                    // Log purchase
                    Product purchased = m_StoreController.products.WithID(productId);
                    // Taken from the store's localized metadata, e.g. 2.99 with currency code
                    // "USD".
                    decimal price = purchased.metadata.localizedPrice;
                    string priceCurrency = purchased.metadata.isoCurrencyCode;
                    analytics.LogPurchase(productId, price, priceCurrency);
                }

                break;
            }
        }

        // The all-products purchase refreshes no LockedSection and logs no analytics. Sections
        // pick it up on their next CheckLockedState.
        if (!purchaseSuccessful) {
            // Or ... the all products item has been purchased by this user.
            if (string.Equals(args.purchasedProduct.definition.id, productIds.allProductsId, StringComparison.Ordinal)) {
                // only used for restore purchases
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                // Set this product stored as unlocked
                StorageHelper.SetBool(productIds.allProductsId, true);

                OnPurchaseSuccessfulEvent.Invoke();
            }
            // Or ... an unknown product has been purchased by this user.
            else {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
                OnPurchaseUnsuccessfulEvent.Invoke();
            }
        }

        // Mark the all products item as unlocked once every individual product is unlocked
        if (!StorageHelper.GetBool(productIds.allProductsId, false)) {
            bool allUnlocked = true;
            // these are only the individual section products
            foreach (var productId in productIds.productIds) {
                if (!StorageHelper.GetBool(productId, false)) {
                    allUnlocked = false;
                    break;
                }
            }
            StorageHelper.SetBool(productIds.allProductsId, allUnlocked);
        }

        PlayerPrefs.Save();

        // Return a flag indicating whether this product has completely been received, or if the application needs
        // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud,
        // and when that save is delayed.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        OnPurchaseUnsuccessfulEvent.Invoke();
    }

    /// <summary>
    /// True only when the store is initialized and returned a product with this ID. Check it before
    /// GetPrice, which assumes both.
    /// </summary>
    public bool HasPrice(string productId) {
        if (IsInitialized()) {
            ProductCollection products = m_StoreController.products;
            if (products != null && products.all != null && products.all.Length > 0 && products.WithID(productId) != null) {
                return true;
            }
        }

        return false;
    }

    public string GetPrice(string productId) {
        Product product = m_StoreController.products.WithID(productId);
        var price = product.metadata.localizedPriceString;
        // Regex substiture for \s+ (any whitespace) or '.00' decimal place
        price = Regex.Replace(price, "\\s+|\\.00", string.Empty);
        return price;
    }

    void OnDestroy() {
        // RemoveAllListeners drops only listeners added at runtime. Persistent inspector listeners
        // remain.
        OnPurchaseSuccessfulEvent.RemoveAllListeners();
        OnPurchaseUnsuccessfulEvent.RemoveAllListeners();
    }

    /// <summary>
    /// True if the all-products key is set or every section key is set. With an empty section list
    /// this returns true.
    /// </summary>
    public bool UnlockedFullGame() {
        // all items unlocked has been set
        bool unlockedAll = StorageHelper.GetBool(productIds.allProductsId, false);
        if (!unlockedAll) {
            // otherwise check if every individual section product is set to unlocked
            foreach (string productId in productIds.productIds) {
                if (!StorageHelper.GetBool(productId, false)) {
                    return false;
                }
            }
            // all products is currently unlocked
            return true;
        }
        return unlockedAll;
    }

    /// <summary>
    /// exceptions lists section IDs to ignore. The all-products key still returns true even if
    /// every section is excepted.
    /// </summary>
    public bool HasUnlockedAny(List<string> exceptions = null) {
        // if all sections purchased, return true
        if (StorageHelper.GetBool(productIds.allProductsId, false)) {
            return true;
        }

        // cycle through locked sections and see if any are unlocked
        foreach (var productId in productIds.productIds) {
            if (StorageHelper.GetBool(productId, false)) {
                if (exceptions == null || exceptions.Count == 0 || !exceptions.Contains(productId)) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reads only adBlockID. Owning all products does not count here, unlike IsPurchased.
    /// </summary>
    public bool PurchasedAdBlock() {
        Debug.Log("PurchasedAdBlock()? " + StorageHelper.GetBool(adBlockID, false));
        if (StorageHelper.GetBool(adBlockID, false)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// All-products ownership returns true for any id, including IDs not in productIds.
    /// </summary>
    public bool IsPurchased(string id) {
        if (StorageHelper.GetBool(productIds.allProductsId, false)) {
            // Unlocked all of the game already.
            return true;
        }

        if (StorageHelper.GetBool(id, false)) {
            return true;
        }

        return false;
    }

    // Properties (as Fields)
    public static Purchaser Instance { get; private set; }
    /// <summary>
    /// Set by OnInitializeFailed and cleared in Awake. Instance stays null until a Purchaser has
    /// awoken.
    /// </summary>
    public bool InitializationFailed { get; private set; }
}
