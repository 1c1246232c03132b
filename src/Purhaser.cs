/*
 * Registers three consumable gold packs and one non-consumable ad-removal product with Unity IAP
 * at Start, and keeps the controller that OnInitialized hands back. The buy methods start
 * purchases through that controller, so the store must be initialised first. ProcessPurchase uses
 * the bought product's index to choose between a gold amount for PurhaceGold and the ad-removal
 * path.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purhaser : MonoBehaviour, IStoreListener
{
    public static Purhaser instance;

    private IStoreController controller;

    /// <summary>
    /// Index-aligned with golds: products[i] pays golds[i] while i is below golds.Length, so
    /// "gold_2" gives 300, and "no_ads" lies past the end of golds.
    /// </summary>
    private string[] products = { "gold_1", "gold_2", "gold_3", "no_ads" };
    private int[] golds = { 100, 300, 1000 };

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < golds.Length; i++)
        {
            builder.AddProduct(products[i], ProductType.Consumable);
        }
        builder.AddProduct(products[3], ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyGold_1()
    {
        controller.InitiatePurchase(products[0]);
    }

    public void BuyGold_2()
    {
        controller.InitiatePurchase(products[1]);
    }

    public void BuyGold_3()
    {
        controller.InitiatePurchase(products[2]);
    }

    public void OffAds()
    {
        controller.InitiatePurchase(products[3]);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        int i = Array.IndexOf(products, e.purchasedProduct.definition.id);
        // golds.Length separates the packs from the ad product: "no_ads" has index 3, which is not
        // below 3, so it takes the else branch.
        if (i < golds.Length)
        {
            PurhaceGold.gold = golds[i];
            PurhaceGold.PurhaceSucces();
        }
        else
        {
            PurhaceGold.SuccesOfAds();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        print("purchase failed " + product.definition.id + " " + reason);
    }
}
