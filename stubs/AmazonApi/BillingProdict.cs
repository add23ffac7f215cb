// Stand-in for the Amazon in-app purchasing wrapper (namespace AmazonApi): a store product as the
// game reads it (its price text). No purchasing is possible through this stand-in.
namespace AmazonApi
{
    public class BillingProdict
    {
        public BillingProdict(string price)
        {
            this.price = price;
        }

        /// <summary>The price text to show.</summary>
        public string price { get; private set; }
    }
}
