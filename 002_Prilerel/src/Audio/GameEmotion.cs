namespace Prilerel.Audio {
	/// <summary>
	/// Moods of the music; each name is the name of a music cue, played in the Music or gameScreenMusic slot.
	/// </summary>
	public enum GameEmotion {
		Calm,
		MorningTwilight,
		Zenith,
		Sunset,
		Nadir,
	}
}
