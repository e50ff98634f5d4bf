using System;
using System.Collections.Generic;
using System.Globalization;

// Stand-in for the Xamarin.InAppBilling library and the Android billing service behind it. It
// lists the products it is asked for, with a price in the local currency, and answers every
// purchase with "not purchased": nothing can be bought here. Only ReportPurchase, which no part
// of the game calls (a test's own call), reports a completed purchase.
namespace Xamarin.InAppBilling
{
    public class Product
    {
        public string ProductId { get; internal set; }
        public string Price { get; internal set; }
    }

    public class PurchaseEventArgs : EventArgs
    {
        public string ProductId { get; internal set; }
        public bool Purchased { get; internal set; }
        /// <summary>
        /// The store's proof of a completed purchase; unique per purchase.
        /// </summary>
        public string Receipt { get; internal set; }
    }

    public class BillingService
    {
        private const decimal Price = 0.99m;

        private static readonly BillingService service = new BillingService();

        private List<Product> products = new List<Product>();

        public event EventHandler<PurchaseEventArgs> PurchaseCompleted;

        /// <summary>
        /// The device's billing service.
        /// </summary>
        public static BillingService Connect()
        {
            return service;
        }

        public IList<Product> QueryProducts(IEnumerable<string> productIds)
        {
            List<Product> result = new List<Product>();
            foreach (string productId in productIds)
            {
                Product product = products.Find(p => p.ProductId == productId);
                if (product == null)
                {
                    product = new Product() { ProductId = productId, Price = Price.ToString("C", CultureInfo.CurrentCulture) };
                    products.Add(product);
                }
                result.Add(product);
            }
            return result;
        }

        public void Buy(string productId)
        {
            Raise(productId, false, null);
        }

        public void ReportPurchase(string productId, string receipt)
        {
            Raise(productId, true, receipt);
        }

        private void Raise(string productId, bool purchased, string receipt)
        {
            if (PurchaseCompleted != null)
                PurchaseCompleted(this, new PurchaseEventArgs() { ProductId = productId, Purchased = purchased, Receipt = receipt });
        }
    }
}
