using System;
using System.Collections.Generic;

using Xamarin.InAppBilling;

using VALLALIN.Core.Logic;

namespace VALLALIN.Core.Store
{
    /// <summary>
    /// The in-app store over the billing service. A completed purchase of the credits pack adds
    /// its credits to the account once (a receipt counts once), logs the purchase with the
    /// server, ends a running wait for free credits and raises OnCreditsPurchased.
    /// </summary>
    public static class StoreManager
    {
        public const int CreditsPackSize = 5000;

        private static BillingService billing;
        private static IList<Product> products;
        private static List<string> receipts = new List<string>();

        public static event EventHandler OnCreditsPurchased;

        static StoreManager()
        {
            billing = BillingService.Connect();
            billing.PurchaseCompleted += billing_PurchaseCompleted;
            products = billing.QueryProducts(new string[] { ProductIdents.Credits_Pack });
        }

        /// <summary>
        /// The product, or null when the store does not offer it.
        /// </summary>
        public static Product ProductById(string productId)
        {
            foreach (Product product in products)
            {
                if (product.ProductId == productId)
                    return product;
            }
            return null;
        }

        public static void BuyProduct(string productId)
        {
            billing.Buy(productId);
        }

        private static void billing_PurchaseCompleted(object sender, PurchaseEventArgs e)
        {
            if (!e.Purchased || e.ProductId != ProductIdents.Credits_Pack || receipts.Contains(e.Receipt))
                return;
            receipts.Add(e.Receipt);

            PlayerAccount account = PlayerAccount.Instance;
            account.Punktekonto += CreditsPackSize;
            account.Net_LogPurchase(e.ProductId, e.Receipt);
            account.Net_UpdateCredits();
            if (account.NeedWait)
                account.Net_UpdateWait(0);

            if (OnCreditsPurchased != null)
                OnCreditsPurchased(null, EventArgs.Empty);
        }
    }
}
