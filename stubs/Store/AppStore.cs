// Stand-in for the app store's billing service: it always answers unpaid, so nothing is ever owned.
using System;
using UnityEngine;

namespace Store {
	public static class AppStore {
		/// <summary>Buys a product; onDone(paid, error).</summary>
		public static void Purchase(string sku, Action<bool, string> onDone) {
			Report("purchase " + sku + ": not paid");
			if (onDone != null) onDone(false, "payment not completed");
		}

		/// <summary>Restores what was paid for before.</summary>
		public static void Restore(Action<string[]> onDone) {
			Report("restore: nothing");
			if (onDone != null) onDone(new string[0]);
		}

		static void Report(string line) {
			Engine.Log("Store", line);
		}
	}
}
