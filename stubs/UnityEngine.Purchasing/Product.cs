// Stand-in for Unity IAP (UnityEngine.Purchasing): a store product as the game reads it
// (its id and localized price). No purchasing is possible through this stand-in.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        /// <summary>The store-independent product id.</summary>
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        /// <summary>The price in the store's currency.</summary>
        public decimal localizedPrice { get; private set; }
        /// <summary>ISO 4217 code of that currency, e.g. "USD".</summary>
        public string isoCurrencyCode { get; private set; }
    }
}
