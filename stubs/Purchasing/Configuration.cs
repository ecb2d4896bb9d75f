// Stand-in for Unity IAP's product configuration: the builder, store IDs and store names.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Only the product ID is kept; the type and store IDs are ignored here, while Unity IAP
        /// records them in the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product(id));
            return this;
        }
    }

    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
                idByStore[store] = id;
        }

        public IEnumerator GetEnumerator()
        {
            return idByStore.GetEnumerator();
        }
    }

    public enum ProductType
    {
        Consumable
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    public static class TizenStore
    {
        public const string Name = "TizenStore";
    }

    public static class MoolahAppStore
    {
        public const string Name = "MoolahAppStore";
    }
}
