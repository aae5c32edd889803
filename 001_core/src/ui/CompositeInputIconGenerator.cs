using System.Collections.Generic;
using Rewired;

namespace ui
{
	/// <summary>
	/// The button prompts of the menu, whose player answers to every human's controllers: for each
	/// action, the elements it is bound to on the controllers the players have now. Icon art is not
	/// here, so a prompt is the elements' names. Reinitialize rebuilds them after controllers change.
	/// </summary>
	public static class CompositeInputIconGenerator
	{
		private static Dictionary<int, List<string>> prompts_s = new Dictionary<int, List<string>>();

		public static void Reinitialize()
		{
			prompts_s.Clear();
			foreach (Player player in ReInput.players.Players)
			{
				var controllers = new List<Controller>(player.controllers.Joysticks);
				if (player.controllers.hasKeyboard)
				{
					controllers.Add(player.controllers.Keyboard);
				}

				foreach (Controller controller in controllers)
				{
					ControllerMap map = player.controllers.maps.GetFirstMapInCategory(controller,
						RewiredConsts.Category.Default);
					for (int i = 0; map != null && i < map.AllMaps.Count; i++)
					{
						ActionElementMap element = map.AllMaps[i];
						if (!prompts_s.ContainsKey(element.actionId))
						{
							prompts_s[element.actionId] = new List<string>();
						}

						prompts_s[element.actionId].Add(controller is Keyboard
							? element.keyCode.ToString()
							: controller.name + " " + element.elementType + " " + element.elementIndex);
					}
				}
			}
		}
	}
}
