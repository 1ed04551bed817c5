/*
 * Holds a product label for InAppService.Billing and Consume; the only constructor leaves Json and
 * Signature null.
 */
using Sce.PlayStation.Core.Services;

namespace Hound
{
	public class Purchase
	{
		public string SKU { get; private set; }
		public string Json { get; private set; }
		public string Signature { get; private set; }

		public Purchase(string sku)
		{
			this.SKU = sku;
			this.Json = null;
			this.Signature = null;
		}
	}
};
