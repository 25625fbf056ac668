namespace IXTADOR.Lanrirex {
	/// <summary>
	/// Lane placement of a piece made by GameTrack: any lane at random, or the centre lane.
	/// </summary>
	public enum eObstacleFlags {
		ANY_LANE,
		CENTER_ONLY
	}

	public enum ePickupType {
		Collectable,
		SpeedModifier,
		RampBooster
	}

	/// <summary>
	/// What touching an obstacle does: GeneralDamage crashes the rider (or costs the helmet) on any
	/// contact; without it only a head-on contact crashes.
	/// </summary>
	[System.Flags]
	public enum eCollisionFlags {
		None = 0,
		GeneralDamage = 1 << 0
	}
}
