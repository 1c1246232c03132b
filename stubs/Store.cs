// Stand-in for Unity IAP (UnityEngine.Purchasing), billing: the store initialises with the products added and answers
// every purchase unpaid (OnPurchaseFailed). Only a test's own call to Approve makes it process one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing;

public enum ProductType { Consumable, NonConsumable }
public enum PurchaseProcessingResult { Complete, Pending }
public enum PurchaseFailureReason { PaymentDeclined }
public interface IExtensionProvider { }

public interface IStoreController
{
    void InitiatePurchase(string productId);
}

public interface IStoreListener
{
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product i, PurchaseFailureReason p);
}

public class ProductDefinition
{
    public string id;
}

public class Product
{
    public ProductDefinition definition;
}

public class PurchaseEventArgs
{
    public Product purchasedProduct;
}

public class StandardPurchasingModule
{
    public static StandardPurchasingModule Instance() => new();
}

public class ConfigurationBuilder
{
    internal List<Product> products = new();
    public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new();

    public ConfigurationBuilder AddProduct(string id, ProductType type)
    {
        products.Add(new Product { definition = new ProductDefinition { id = id } });
        return this;
    }
}

public class UnityPurchasing : IStoreController, IExtensionProvider
{
    static IStoreListener listener;
    static List<Product> products;

    public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
    {
        (listener, products) = (storeListener, builder.products);
        var store = new UnityPurchasing();
        listener.OnInitialized(store, store);
    }

    public void InitiatePurchase(string productId) => listener.OnPurchaseFailed(Find(productId), PurchaseFailureReason.PaymentDeclined);

    // For tests only: the store takes the payment and the listener processes the purchase.
    public static void Approve(string productId) => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = Find(productId) });

    static Product Find(string id) => products.First(p => p.definition.id == id);
}
