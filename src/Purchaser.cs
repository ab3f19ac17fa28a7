/*
 * Sets up the store in Start with both pass ids and keeps the controller the store hands back.
 * BuyConsumable turns a button's number into a product id and starts the purchase. Calling it
 * before OnInitialized, or with a number other than 4 or 5, only logs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the unlimited-coins pass: product 4 for non-members, product 5 at the member price. A
/// completed purchase sets "unlimited", which Menu.GetFreeCoin reads.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    IStoreController controller;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(Constants.unlimitedCoinsID, ProductType.Consumable);
        builder.AddProduct(Constants.memberUnlimitedCoinsID, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(int n)
    {
        // For example, 4 gives the unlimited-coins id, while 6 gives null, and WithID(null) finds
        // no product.
        string id = n == 4 ? Constants.unlimitedCoinsID : n == 5 ? Constants.memberUnlimitedCoinsID : null;
        Product product = controller == null ? null : controller.products.WithID(id);
        if (product == null)
        {
            Debug.Log("BuyConsumable(" + n + "): the store is not started or has no such product.");
            return;
        }
        controller.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The flag is set for either product, and args is not read. Saving at once keeps it if the
        // app stops before quitting.
        PlayerPrefs.SetInt("unlimited", 1);
        PlayerPrefs.Save();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }
}
