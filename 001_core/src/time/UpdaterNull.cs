namespace time
{
	/// <summary>
	/// The Updater of the fallback game: it takes registrations and never calls them.
	/// </summary>
	public class UpdaterNull : Updater
	{
		public override void RegisterForUpdate(UpdateHandler handler)
		{
		}

		public override void UnregisterForUpdate(UpdateHandler handler)
		{
		}

		public override void RegisterForUpdateSlow(UpdateHandler handler)
		{
		}

		public override void UnregisterForUpdateSlow(UpdateHandler handler)
		{
		}

		public override void RegisterForUpdateNoPause(UpdateHandler handler)
		{
		}

		public override void UnregisterForUpdateNoPause(UpdateHandler handler)
		{
		}
	}
}
