// Stands in for the app store's billing service (Google Play billing / the App Store, reached through
// Unity IAP in the game): product prices and purchases. There is no store here: products have no
// market price, and every purchase is answered unpaid (the buyer did not pay). Only a test's own call
// to SetNextPurchasePaid makes the next purchase of that product succeed, with the receipt it gives.
using System;
using System.Collections.Generic;

namespace Billing
{
	public enum PurchaseAnswer
	{
		Paid,
		Unpaid
	}

	public class StoreProduct
	{
		public string id;
		public string priceText;
		public string currencyCode;
		public float price;
	}

	public static class BillingService
	{
		private static readonly Dictionary<string, string> s_PaidReceipts = new Dictionary<string, string>();

		/// <summary>
		/// The market entries of the asked products: none, as no store is reachable.
		/// </summary>
		public static void FetchProducts(IEnumerable<string> productIds, Action<List<StoreProduct>> onDone)
		{
			if (onDone != null)
				onDone(new List<StoreProduct>());
		}

		/// <summary>
		/// Answers at once: Unpaid with no receipt, unless SetNextPurchasePaid was called for the
		/// product (that answer is used once).
		/// </summary>
		public static void Purchase(string productId, Action<PurchaseAnswer, string> onAnswer)
		{
			string receipt;
			lock (s_PaidReceipts)
			{
				if (s_PaidReceipts.TryGetValue(productId, out receipt))
					s_PaidReceipts.Remove(productId);
			}
			if (onAnswer != null)
				onAnswer(receipt != null ? PurchaseAnswer.Paid : PurchaseAnswer.Unpaid, receipt);
		}

		// For tests only: the game never calls it.
		public static void SetNextPurchasePaid(string productId, string receipt)
		{
			lock (s_PaidReceipts)
				s_PaidReceipts[productId] = receipt;
		}
	}
}
