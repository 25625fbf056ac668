namespace IXTADOR.Lanrirex.LevelData {
	/// <summary>
	/// Rules for the use of a TrackSegment.
	/// </summary>
	[System.Flags]
	public enum eSegmentFlags {
		None = 0
	}
}
