// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing: CodelessIAPButton, Product,
// ProductDefinition, PurchaseFailureReason; UnityEngine.Purchasing.Extension:
// PurchaseFailureDescription): own plain code so the project's scripts run outside Unity.
// It stands in for an app-store billing service that answers unpaid: every purchase fails with
// PurchaseFailureReason.PaymentDeclined. Only a test's own call, StoreStandIn.AnswerPaid = true,
// makes it answer paid; no host command, setting or environment variable sets it.
// A purchase starts from a CodelessIAPButton: at Start it listens to the Button on its object
// (or the one in its `button` field); a click asks the store for `productId`, and the store's
// answer raises onPurchaseComplete(product) or onPurchaseFailed(product, description) at once.
using System;
using UnityEngine.Events;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
        public override string ToString() => id;
    }

    public class Product
    {
        public Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; }
        public override string ToString() => definition?.id;
    }

    /// <summary>
    /// Test-facing: the stand-in store. It answers every purchase unpaid (PaymentDeclined) unless
    /// a test sets AnswerPaid.
    /// </summary>
    public static class StoreStandIn
    {
        /// <summary>Set only by a test's own code: when true, purchases complete.</summary>
        public static bool AnswerPaid;

        /// <summary>Asks the store for a product; exactly one of the two callbacks runs, at once.</summary>
        public static void Purchase(string productId, Action<Product> onComplete, Action<Product, PurchaseFailureDescription> onFailed)
        {
            var product = new Product(new ProductDefinition(productId, ProductType.Consumable));
            if (AnswerPaid) onComplete?.Invoke(product);
            else onFailed?.Invoke(product, new PurchaseFailureDescription(productId, PurchaseFailureReason.PaymentDeclined,
                "The payment was declined."));
        }
    }

    public class CodelessIAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureDescription> { }

        public string productId;
        public Button button;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void Start()
        {
            if (button == null) button = GetComponent<Button>();
            if (button != null) button.onClick.AddListener(PurchaseProduct);
        }

        /// <summary>What a click on the button does: buys productId from the store.</summary>
        public void PurchaseProduct()
        {
            StoreStandIn.Purchase(productId,
                p => onPurchaseComplete?.Invoke(p),
                (p, d) => onPurchaseFailed?.Invoke(p, d));
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId;
            this.reason = reason;
            this.message = message;
        }

        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
        public override string ToString() => $"{productId}: {reason} ({message})";
    }
}
