namespace ui
{
	/// <summary>
	/// The button prompts of the menu, whose player answers to every human's controllers. Their icons
	/// are art that is not here, and nothing in these scripts shows a prompt, so Reinitialize, called
	/// after controllers change, has nothing to rebuild.
	/// </summary>
	public static class CompositeInputIconGenerator
	{
		public static void Reinitialize()
		{
		}
	}
}
