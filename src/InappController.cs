/*
 * Sells six coin packs and an ad-removal item through Unity IAP. Start triggers one asynchronous
 * initialisation that registers every product under the same identifier for both stores. When it
 * succeeds, OnInitialized keeps the controller and extension provider in static fields and copies
 * each pack's localized price into its label. The buy methods check those statics before starting
 * a purchase, and ProcessPurchase credits coins and sets the no-ads flag in Items once the store
 * confirms.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// Implementing IStoreListener means Unity IAP reports to this instance through OnInitialized,
/// OnInitializeFailed, ProcessPurchase and OnPurchaseFailed.
/// </summary>
public class InappController : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Product identifiers; each string serves both as the general ID and as the store-specific ID
    /// on both stores.
    /// </summary>
    private static string pack1Consumable = "com.callalio.brutal.pack1";
    private static string pack2Consumable = "com.callalio.brutal.pack2";
    private static string pack3Consumable = "com.callalio.brutal.pack3";
    private static string pack4Consumable = "com.callalio.brutal.pack4";
    private static string pack5Consumable = "com.callalio.brutal.pack5";
    private static string pack6Consumable = "com.callalio.brutal.pack6";
    private static string kProductIDNonConsumable = "com.callalio.brutal.noads";

    private static string kProductNameNoAds = "com.callalio.brutal.noads";

    /// <summary>
    /// Static, so they outlive this component and a later instance sees an earlier initialisation;
    /// both are set together in OnInitialized and checked together by IsInitialized.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Price labels are filled only when OnInitialized runs; until then they keep whatever text the
    /// scene gives them.
    /// </summary>
    public Text pack1Price;
    public Text pack2Price;
    public Text pack3Price;
    public Text pack4Price;
    public Text pack5Price;
    public Text pack6Price;
    


   void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Keeps the products from being registered a second time if this is called again after
        // success.
        if (IsInitialized())
        {
            return;
        }

        // The builder only gathers product definitions; nothing reaches the store until Initialize
        // is called below.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(pack1Consumable, ProductType.Consumable, new IDs(){ { pack1Consumable, GooglePlay.Name }, { pack1Consumable, AppleAppStore.Name } });
        builder.AddProduct(pack2Consumable, ProductType.Consumable, new IDs(){ { pack2Consumable, GooglePlay.Name }, { pack2Consumable, AppleAppStore.Name } });

        builder.AddProduct(pack3Consumable, ProductType.Consumable, new IDs(){ { pack3Consumable, GooglePlay.Name }, { pack3Consumable, AppleAppStore.Name } });

        builder.AddProduct(pack4Consumable, ProductType.Consumable, new IDs(){ { pack4Consumable, GooglePlay.Name }, { pack4Consumable, AppleAppStore.Name } });

        builder.AddProduct(pack5Consumable, ProductType.Consumable, new IDs(){ { pack5Consumable, GooglePlay.Name }, { pack5Consumable, AppleAppStore.Name } });

        builder.AddProduct(pack6Consumable, ProductType.Consumable, new IDs(){ { pack6Consumable, GooglePlay.Name }, { pack6Consumable, AppleAppStore.Name } });

        // Only this item is NonConsumable, so the store treats it as owned for good and it can be
        // restored; the packs above are Consumable and can be bought again and again.
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs(){ { kProductIDNonConsumable, GooglePlay.Name }, { kProductIDNonConsumable, AppleAppStore.Name } });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    /// <summary>
    /// Pack numbers 1 to 6 map to the six consumable IDs; any other number does nothing and logs
    /// nothing.
    /// </summary>
    public void BuyConsumable(int packNumber)
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        if (packNumber == 1)
        {
            BuyProductID(pack1Consumable);

        }
        else if (packNumber == 2)
        {
            BuyProductID(pack2Consumable);

        }
        else if (packNumber == 3)
        {
            BuyProductID(pack3Consumable);

        }
        else if (packNumber == 4)
        {
            BuyProductID(pack4Consumable);

        }
        else if (packNumber == 5)
        {
            BuyProductID(pack5Consumable);

        }
        else if (packNumber == 6)
        {
            BuyProductID(pack6Consumable);

        }

    }

    public void BuyNonConsumable()
    {
        // The no-ads item goes through the same lookup and purchase path as the packs; what it
        // grants is decided in ProcessPurchase.
        BuyProductID(kProductIDNonConsumable);
    }


    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        try
        {
            // The check sits inside the try so that an exception from the lookup or from starting
            // the purchase is caught and logged. Every failure here is only logged, and this
            // method gives the caller no result.
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        // Complete the unexpected exception handling ...
        catch (Exception e)
        {
            // ... by reporting any unexpected exception for later diagnosis.
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }

    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Nothing is queued for later; the caller has to call again once initialisation has
            // finished.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // storeListener: INITIALIZATON
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Both references are stored before the price loop, so purchases are possible as soon as
        // this callback has run.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Matches each product to its label by definition ID; the no-ads item has no label and
        // falls through every branch.
        foreach (Product product in m_StoreController.products.all)
        {
            if (product.definition.id.Equals(pack1Consumable))
            {
                // localizedPriceString is the store's formatted price including currency, so each
                // label matches the player's store region.
                pack1Price.text = product.metadata.localizedPriceString;
            }
            else if (product.definition.id.Equals(pack2Consumable))
            {
                pack2Price.text = product.metadata.localizedPriceString;
            }
            else if (product.definition.id.Equals(pack3Consumable))
            {
                pack3Price.text = product.metadata.localizedPriceString;
            }
            else if (product.definition.id.Equals(pack4Consumable))
            {
                pack4Price.text = product.metadata.localizedPriceString;
            }
            else if (product.definition.id.Equals(pack5Consumable))
            {
                pack5Price.text = product.metadata.localizedPriceString;
            }
            else if (product.definition.id.Equals(pack6Consumable))
            {
                pack6Price.text = product.metadata.localizedPriceString;
            }
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // On failure the static references stay null, so every later buy or restore logs a
        // not-initialized message, and Start in a later instance tries again.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Each pack branch adds its coins to the running total in Items and also sets IsNoAds, so any
    /// coin purchase removes ads too. The packs grant 600, 1300, 4200, 9500, 20000 and 56000 coins
    /// in order. An ID that matches no branch grants nothing but is still reported Complete below.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.

        if (String.Equals(args.purchasedProduct.definition.id, pack1Consumable, StringComparison.Ordinal))
        {
            
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Items.coinCountPlayerHas += 600;
            Items.IsNoAds = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, pack2Consumable, StringComparison.Ordinal))
        {
           
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
           
            Items.coinCountPlayerHas += 1300;
            Items.IsNoAds = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, pack3Consumable, StringComparison.Ordinal))
        {
            
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            
            Items.coinCountPlayerHas += 4200;
            Items.IsNoAds = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, pack4Consumable, StringComparison.Ordinal))
        {
            
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Items.coinCountPlayerHas += 9500;
            Items.IsNoAds = true;
        }

        else if (String.Equals(args.purchasedProduct.definition.id, pack5Consumable, StringComparison.Ordinal))
        {
          
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
           
            Items.coinCountPlayerHas += 20000;
            Items.IsNoAds = true;
        }

        else if (String.Equals(args.purchasedProduct.definition.id, pack6Consumable, StringComparison.Ordinal))
        {
           
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Items.coinCountPlayerHas += 56000;
            Items.IsNoAds = true;
        }

        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // The no-ads item grants no coins, only the flag.
            Items.IsNoAds = true;
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Logs the store-specific ID rather than the general one; nothing is granted or taken back.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
        product.definition.storeSpecificId, failureReason));
    }
  
}
