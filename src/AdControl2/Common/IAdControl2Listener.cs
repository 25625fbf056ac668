namespace AdControl2.Common
{
	/// <summary>
	/// Receives a client's ad events.
	/// </summary>
	public interface IAdControl2Listener
	{
		void FireAdDismissed();
		void FireAdRewarded();
		void FireAdParamsReady();
	}
}
