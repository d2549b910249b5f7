/*
 * Sells one non-consumable product through Unity IAP and reports each outcome to the
 * ChapterScrolling held in chapterScrolling. Start registers the single product ID and passes this
 * object to UnityPurchasing.Initialize as the listener. The controller later received in
 * OnInitialized is the only state BuyNonConsumable needs, so purchases can go through only after
 * that callback. If initialisation fails, the controller stays null and every purchase attempt
 * reports failure. A processed purchase of this product calls PurchaseDone, and a failed one calls
 * PurchaseFailed.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the full game as one non-consumable product and tells the chapter carousel how it went.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    #region Fields
    public static string chapter_unlock_ProductIDNonConsumable = "chapter_unlock";

    public ChapterScrolling chapterScrolling;

    private IStoreController _storeController;
    #endregion

    #region UnityMethods
    private void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(chapter_unlock_ProductIDNonConsumable, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Starts the purchase; a store that is not ready fails it at once.
    /// </summary>
    public void BuyNonConsumable(string productId)
    {
        if (_storeController == null)
        {
            Debug.Log("BuyNonConsumable FAIL. Not initialized.");
            chapterScrolling.PurchaseFailed();
            return;
        }
        _storeController.InitiatePurchase(productId);
    }
    #endregion

    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (args.purchasedProduct.definition.id == chapter_unlock_ProductIDNonConsumable)
        {
            chapterScrolling.PurchaseDone();
        }
        // Complete closes every purchase, so a different product ID is acknowledged without the
        // carousel being told.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
        chapterScrolling.PurchaseFailed();
    }
    #endregion
}
