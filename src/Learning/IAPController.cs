/*
 * Handles Unity IAP purchase callbacks. A completed purchase opens the shop's purchase screen with
 * a coin amount chosen from the product id, and a failed purchase is only logged.
 */
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine;

namespace Learning
{
    public class IAPController : MonoBehaviour
    {
        public string coins100 = "coins_100";
        public string coins500 = "coins_500";
        public string coins1000 = "coins_1000";
        public void OnPurchaseComplete(Product product)
        {
            if (product.definition.id == coins100)
            {
                ShopUIController.Instance.ShowPurchaseScreen(100);
            }
            else if (product.definition.id == coins500)
            {
                ShopUIController.Instance.ShowPurchaseScreen(500);
            }
            else
            {
                // Any product id other than the first two lands here, so an unrecognised id also
                // shows 1000.
                ShopUIController.Instance.ShowPurchaseScreen(1000);
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureDescription reason)
        {
            Debug.Log("Purchase failed for Product " + product.definition.id + ", Reason => " + reason.message);
        }
    }
}
