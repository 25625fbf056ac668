using System;
using IXTADOR.Core;
using Store;

namespace IXTADOR.Lanrirex.IAPSystem
{
	/// <summary>
	/// Buys and restores avatars through the app store by their store product id (googleSku). Only
	/// the store's answer says whether an avatar was paid for; unlocking is the caller's part.
	/// </summary>
	public class IAPManager : UnitySingleton<IAPManager>
	{

		/// <summary>
		/// Buys the avatar with that id; onDone(success, error) carries the store's answer.
		/// </summary>
		public void PurchaseAvatar(string avatarId, Action<bool, string> onDone)
		{
			AvatarConfig avatar = Array.Find(GameGlobals.Instance.avatars, a => a.id == avatarId);
			if (avatar == null || string.IsNullOrEmpty(avatar.googleSku))
			{
				onDone(false, "No store product for " + avatarId);
				return;
			}
			AppStore.Purchase(avatar.googleSku, (paid, error) =>
			{
				onDone(paid, paid ? null : (string.IsNullOrEmpty(error) ? "Purchase failed" : error));
			});
		}

		/// <summary>
		/// Asks the store for what was paid before and reports each avatar bought by its index in
		/// GameGlobals' avatars.
		/// </summary>
		public void RestoreTransactions(Action<int> onItem, Action onCompleted, Action<string> onFailed)
		{
			AppStore.Restore(skus =>
			{
				if (skus == null)
				{
					onFailed("The store did not answer");
					return;
				}
				AvatarConfig[] avatars = GameGlobals.Instance.avatars;
				foreach (string sku in skus)
				{
					for (int i = 0; i < avatars.Length; i++)
					{
						if (!string.IsNullOrEmpty(sku) && avatars[i].googleSku == sku)
						{
							onItem(i);
						}
					}
				}
				onCompleted();
			});
		}
	}
}
