using System;
using Services.Utilities;
using Stubs.Billing;
using UnityEngine;

namespace BraroRix.Purchasing
{
    /// <summary>
    /// Sells the coin packs through the store. ProductIds and Prices are the catalog, index by
    /// index; OnPurchase is raised only for a paid purchase, which is then consumed. Kept across
    /// scene loads; a second instance destroys itself.
    /// </summary>
    public class PurchaseManager : SingletonPersistent<PurchaseManager>
    {
        #region Variables

        public string[] ProductIds = { "coins1", "coins2", "coins3", "coins4", "coins5" };
        public float[] Prices = { 0.99f, 2.99f, 4.99f, 9.99f, 29.99f };

        public event EventHandler OnPurchase;

        #endregion

        protected override void OnInstanceAwake()
        {
            for (int i = 0; i < ProductIds.Length; i++)
            {
                Store.AddProduct(ProductIds[i], (decimal)Prices[i]);
            }
        }

        /// <summary>
        /// Empty for an index outside the catalog.
        /// </summary>
        public string GetLocalPrice(int index)
        {
            return index >= 0 && index < ProductIds.Length ? Store.GetLocalizedPrice(ProductIds[index]) : "";
        }

        public void BuyProduct(string key)
        {
            string failure;
            if (Store.Purchase(key, out failure))
            {
                Deliver(key);
            }
            else
            {
                Debug.Log("Purchase of " + key + " failed: " + failure);
            }
        }

        /// <summary>
        /// Delivers the paid purchases the store still holds unconsumed.
        /// </summary>
        public void RestorePurchases()
        {
            foreach (var id in Store.Restore())
            {
                Deliver(id);
            }
        }

        private void Deliver(string id)
        {
            if (OnPurchase != null) OnPurchase(this, EventArgs.Empty);
            Store.Consume(id);
        }
    }
}
