namespace audio
{
	/// <summary>
	/// An audio player that leaves its parent when it plays, so that the sound stays where it started and outlives
	/// its parent being moved, hidden or destroyed.
	/// </summary>
	public class UnparentedAudioOnPlay : AudioPlayer
	{
		public override void Play(float fadeInTime = 0f)
		{
			transform.SetParent(null, true);
			base.Play(fadeInTime);
		}
	}
}
