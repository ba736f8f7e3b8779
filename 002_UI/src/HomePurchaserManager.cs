/*
 * Sells five apple packs as consumable store products whose ids are the decimal values of the pack
 * codes. Start registers the packs and starts the store, and OnInitialized keeps the controller
 * and publishes the instance. Each button handler goes through BuyItem to InitiatePurchase. The
 * store then answers with one of two callbacks. ProcessPurchase maps the id back to a pack, adds
 * that pack's apples to the status from HomeManager and saves it. OnPurchaseFailed shows a
 * message.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys the apple packs through the store. GetInstance is null until the store has initialised.
/// </summary>
public class HomePurchaserManager : MonoBehaviour, IStoreListener
{
    private static HomePurchaserManager main;

    private IStoreController storeController;

    /// <summary>
    /// A new pack must go in here and its count must go in PackApples at the same position;
    /// otherwise ProcessPurchase grants the wrong amount.
    /// </summary>
    private static readonly CommonFunction.ItemCdEnum[] Packs =
    {
        CommonFunction.ItemCdEnum.Apple100,
        CommonFunction.ItemCdEnum.Apple525,
        CommonFunction.ItemCdEnum.Apple1100,
        CommonFunction.ItemCdEnum.Apple3450,
        CommonFunction.ItemCdEnum.Apple6000,
    };

    /// <summary>
    /// Apples in each pack, in the order of Packs.
    /// </summary>
    private static readonly long[] PackApples = { 100, 525, 1100, 3450, 6000 };

    public static HomePurchaserManager GetInstance()
    {
        return main;
    }

    private void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var pack in Packs)
        {
            builder.AddProduct(((int)pack).ToString(), ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        main = this;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("Purchasing initialize failed: " + error);
    }

    public void BuyItem_Apple100() { BuyItem(CommonFunction.ItemCdEnum.Apple100); }

    /// <summary>
    /// Passes Apple525, so a paid purchase adds 525 apples.
    /// </summary>
    public void BuyItem_Apple550() { BuyItem(CommonFunction.ItemCdEnum.Apple525); }

    public void BuyItem_Apple1100() { BuyItem(CommonFunction.ItemCdEnum.Apple1100); }

    public void BuyItem_Apple3300() { BuyItem(CommonFunction.ItemCdEnum.Apple3450); }

    public void BuyItem_Apple5500() { BuyItem(CommonFunction.ItemCdEnum.Apple6000); }

    /// <summary>
    /// Needs OnInitialized to have run, since only OnInitialized sets storeController.
    /// </summary>
    private void BuyItem(CommonFunction.ItemCdEnum pack)
    {
        Product product = storeController.products.WithID(((int)pack).ToString());
        if (product == null || !product.availableToPurchase)
        {
            HomeManager.GetInstance().ShowConfirmWindow("この商品は購入できません。");
            return;
        }
        storeController.InitiatePurchase(product);
    }

    /// <summary>
    /// A paid pack adds its apples to the status HomeManager holds, so its later saves keep them.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Reads the product id back as a number and finds its pack; for Apple1100 the index is 2,
        // so PackApples[2] adds 1100 apples.
        int index = System.Array.IndexOf(Packs, (CommonFunction.ItemCdEnum)CommonFunction.ToInt(e.purchasedProduct.definition.id));
        if (index < 0)
        {
            // A paid product whose id is not in Packs is completed without granting anything.
            return PurchaseProcessingResult.Complete;
        }
        HomeManager myHomeManager = HomeManager.GetInstance();
        ESTATUS status = myHomeManager.GetStatus();
        status.Apple += PackApples[index];
        myHomeManager.GetDBManager().UpdateRecord(status);
        myHomeManager.ChangedMoney();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        HomeManager.GetInstance().ShowConfirmWindow("購入に失敗しました。\r\n(" + failureReason.ToString() + ")");
    }
}
