namespace Oblebex
{
	public static class RandomUtil
	{
		/// <summary>
		/// One item of the array picked at random, or the default value for an empty array.
		/// </summary>
		public static T RandomItem<T>(T[] items)
		{
			if (items == null || items.Length == 0)
				return default(T);
			return items[UnityEngine.Random.Range(0, items.Length)];
		}
	}
}
