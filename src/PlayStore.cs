/*
 * Connects real-money store items to Unity IAP. Initialize registers each PlayStoreItem as a
 * consumable product keyed by its Name, with its Google Play id, hands the item a back-reference,
 * and starts initialization. Unity IAP later calls OnInitialized with the controller; until then,
 * product lookups return null and purchases are ignored. A purchase started by PlayStoreItem.Buy
 * comes back through ProcessPurchase, which finds the item by product id and applies its space
 * juice reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class PlayStore : IStoreListener
{
    public List<PlayStoreItem> Items;

    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Both references arrive together in OnInitialized, and before that the store cannot sell.
    /// </summary>
    private bool IsInitialized => controller != null && extensions != null;

    public void Initialize()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (PlayStoreItem item in Items)
        {
            builder.AddProduct(item.Name, ProductType.Consumable, new IDs
            {
                {item.ItemId, GooglePlay.Name}
            });

            item.SetStore(this);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public Product GetProduct(string id) 
    {
        return controller == null ? null : controller.products.WithID(id);
    } 

    public void InitiatePurchase(Product product)
    { 
        if (!IsInitialized)
        {
            return;
        }

        controller.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        string productDescriptions = string.Empty;

        foreach (Product product in controller.products.all)
        {
            productDescriptions +=
                $"{product.metadata.localizedTitle}, {product.metadata.localizedDescription}, {product.metadata.localizedPriceString}, available: {product.availableToPurchase} \n";
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DebugText.Write($"Store init failed: {error}");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        DebugText.Write("Process Purchase");
        Product product = e.purchasedProduct;
        DebugText.Write($"Store Process Pruchase {product.definition.id}");
        // Items are matched by Name, the same key used to register the products in Initialize.
        PlayStoreItem item = Items.Find(i => i.Name == product.definition.id);
        
        if (item != null)
        {
            item.Apply();
            // Complete tells Unity IAP the consumable was delivered. Pending, used when no item
            // matches, leaves the transaction unconfirmed.
            return PurchaseProcessingResult.Complete;
        }

        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        DebugText.Write($"Purchase failed {failureReason}");
    }
}

[System.Serializable]
public class PlayStoreItem : IStoreItem
{
    public string Name;
    public string ItemId;
    public Sprite Icon;
    public int Count;
    [Header("0 - Common ... 3 - Legendary")]
    public int Shininess;
    public bool MultiBuy;

    [SerializeField] float iconScale = 1f;

    [NonSerialized] PlayStore store;

    public string StoreTitle => Name;
    /// <summary>
    /// Shows Error until the store has initialized and knows the product.
    /// </summary>
    public string StorePriceText => GetProduct()?.metadata.localizedPriceString ?? "Error";
    public int StorePrice => 99999;
    public CurrencyType CurrencyType => CurrencyType.Hidden;
    public Sprite StoreIcon => Icon;
    public int Quality => Shininess;
    public bool MultiView => MultiBuy;

    public float IconScale => iconScale;

    public void SetStore(PlayStore owner)
    {
        store = owner;
    }

    public Product GetProduct()
    {
        return store == null ? null : store.GetProduct(Name);
    }

    /// <summary>
    /// False until initialization completes and the store reports the product as available to
    /// purchase.
    /// </summary>
    public bool IsPurchasable()
    {
        return GetProduct()?.availableToPurchase ?? false;
    }   

    public BuyResult Buy()
    {
        if (store == null)
        {
            return null;
        }

        // This only starts the purchase. The reward is granted later, when ProcessPurchase calls
        // Apply.
        store.InitiatePurchase(GetProduct());
        return null;
    }

    public void SetCount(int count)
    {
    }

    /// <summary>
    /// Adds Count space juice to the profile, and returns false when no profile exists.
    /// </summary>
    public bool Apply()
    {
        if (Services.Profile == null)
        {
            return false;
        }

        return Services.Profile.AddSpaceJuice(Count);
    }
}
