namespace IXTADOR.Core.Audio {
	/// <summary>
	/// How an AudioEvent plays: a chained MusicLoop event starts as music, any other as a one-shot.
	/// </summary>
	public enum eAudioEventId {
		OneShot,
		MusicLoop
	}

	/// <summary>
	/// How an AudioEvent picks among its audioClips.
	/// </summary>
	public enum eRandomType {
		None,
		Random,
		Sequentially,
		RandomNoRepeat
	}
}
