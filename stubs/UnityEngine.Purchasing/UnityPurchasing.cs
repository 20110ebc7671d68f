// Stand-in for Unity IAP's setup (UnityEngine.Purchasing.UnityPurchasing, ConfigurationBuilder, StandardPurchasingModule): initialises the billing stand-in, FakeStore.
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public class StandardPurchasingModule {
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() {
			return instance;
		}
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			if (!products.Exists(p => p.id == id)) {
				products.Add(new ProductDefinition(id, type));
			}
			return this;
		}
	}

	public static class UnityPurchasing {
		public static void Initialize(IDetailedStoreListener listener, ConfigurationBuilder builder) {
			FakeStore store = new FakeStore(listener, builder.products);
			// Called before Initialize returns, and always; Unity IAP reports later, through
			// OnInitialized or OnInitializeFailed.
			listener.OnInitialized(store, store);
		}
	}
}
