// Stands in for the platform's in-app billing service (the store's product catalogue): the host side
// lists the products as the store's console would; the game asks for a product's details. Nothing is
// bought through this stand-in: it holds no purchases, so nothing counts as paid.
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
	public class BillingProduct
	{
		public string Title, Description, Price;
	}

	public static class BillingService
	{
		private static readonly Dictionary<string, BillingProduct> products = new Dictionary<string, BillingProduct>();

		static BillingService() { EngineHost.OnReset += products.Clear; }

		/// <summary>Host side: the store lists this product with its localized title, description and price.</summary>
		public static void AddProduct(string productId, string title, string description, string price)
		{
			products[productId] = new BillingProduct { Title = title, Description = description, Price = price };
		}

		/// <summary>The product's details; null for a product the store does not list.</summary>
		public static BillingProduct GetProduct(string productId)
		{
			BillingProduct product;
			return productId != null && products.TryGetValue(productId, out product) ? product : null;
		}
	}
}
