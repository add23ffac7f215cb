// Stand-in for the Tutti payment SDK (namespace com.dataeye.apptutti.supersdk).
// Unpaid: no payment ever goes through. PayBilling starts nothing and reports no success
// (the game expects no callback from it), and the product list starts empty.
using System.Collections.Generic;

namespace com.dataeye.apptutti.supersdk
{
    public class TuttiApi
    {
        private readonly List<BillingProducts> products = new List<BillingProducts>();

        /// <summary>The products known to the store, with their price texts.</summary>
        public List<BillingProducts> billingProducts
        {
            get { return products; }
        }

        /// <summary>Asks to pay for the product. The payment never succeeds; nothing is bought.</summary>
        public void PayBilling(string storeId)
        {
        }
    }

    /// <summary>One store product: its id and the price text to show.</summary>
    public class BillingProducts
    {
        public BillingProducts(string storeId, string price)
        {
            this.storeId = storeId;
            this.price = price;
        }

        public string storeId { get; private set; }
        public string price { get; private set; }
    }
}
