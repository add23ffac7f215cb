// Stand-in for VoxelBusters Native Plugins: a billing product as the game reads it (id and price).
// No purchasing is possible through this stand-in.
namespace VoxelBusters.NativePlugins
{
    public class BillingProduct
    {
        public BillingProduct(string productIdentifier, float price, string currencySymbol)
        {
            ProductIdentifier = productIdentifier;
            Price = price;
            CurrencySymbol = currencySymbol;
        }

        public string ProductIdentifier { get; private set; }
        public float Price { get; private set; }
        public string CurrencySymbol { get; private set; }
    }
}
