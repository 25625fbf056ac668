// Stand-in for the app store's billing service: it answers unpaid unless a test's own call takes payment for a sku.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Store {
	public static class AppStore {
		static readonly HashSet<string> payable = new HashSet<string>();
		static readonly List<string> owned = new List<string>();

		static AppStore() { Engine.Resetting += () => { payable.Clear(); owned.Clear(); }; }

		/// <summary>For a test's own call only: the store will take payment when this sku is bought.</summary>
		public static void TakePaymentFor(string sku) { payable.Add(sku); }

		/// <summary>Buys a product; onDone(paid, error).</summary>
		public static void Purchase(string sku, Action<bool, string> onDone) {
			bool paid = payable.Contains(sku);
			if (paid && !owned.Contains(sku)) owned.Add(sku);
			Report("purchase " + sku + (paid ? ": paid" : ": not paid"));
			if (onDone != null) onDone(paid, paid ? null : "payment not completed");
		}

		/// <summary>Restores what was paid for before.</summary>
		public static void Restore(Action<string[]> onDone) {
			string[] skus = owned.ToArray();
			Report("restore: " + (skus.Length == 0 ? "nothing" : string.Join(", ", skus)));
			if (onDone != null) onDone(skus);
		}

		static void Report(string line) {
			Engine.Log("Store", line);
		}
	}
}
