// Stand-in for Unity IAP's Product with its definition and store metadata.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition { id = id };
            // No store catalogue here: every product gets its id as title and one placeholder price.
            metadata = new ProductMetadata { localizedTitle = id, localizedDescription = string.Empty, isoCurrencyCode = "USD", localizedPrice = 0.99m, localizedPriceString = "$0.99" };
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub, unlike Unity IAP, where it is true only when the store has
        /// reported the product as available for purchase.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; }
    }
}
