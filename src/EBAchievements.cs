/// <summary>
/// The game's achievements: their game-services ids and the value each one is earned at.
/// </summary>
public static class EBAchievements
{
	public static class ID
	{
		public const string NID_1_JoinTheCub = "achievement_join_the_cub";
		public const string NID_2_PiggyBanked = "achievement_piggy_banked";
		public const string NID_3_NoMonkeyingAround = "achievement_no_monkeying_around";
		public const string NID_4_BullHeaded = "achievement_bull_headed";
		public const string NID_5_MobilityBear = "achievement_mobility_bear";
	}

	public static class TargetValue
	{
		/// <summary>Characters unlocked.</summary>
		public const int NID_1_JoinTheCub = 5;
		/// <summary>Coins collected in one run.</summary>
		public const int NID_2_PiggyBanked = 100;
		/// <summary>Distance ridden over all runs.</summary>
		public const int NID_3_NoMonkeyingAround = 10000;
		/// <summary>Helmets collected in one run.</summary>
		public const int NID_4_BullHeaded = 3;
		/// <summary>Distance ridden in one run.</summary>
		public const int NID_5_MobilityBear = 1000;
	}
}
