using System.Collections.Generic;
using Rewired;

namespace player
{
	/// <summary>
	/// The maps a player made for one device, kept in the save under the device's instance GUID.
	/// </summary>
	public class SavedRemapping
	{
		public List<ControllerMap> Maps { get; set; } = new List<ControllerMap>();

		/// <summary>
		/// The saved map of the current map's category, made for the current map's controller; null if
		/// there is none, or no current map.
		/// </summary>
		public ControllerMap GetNextAvailable(ControllerMap current)
		{
			ControllerMap saved = current == null ? null : Maps.Find(m => m.categoryId == current.categoryId);
			if (saved == null)
			{
				return null;
			}

			ControllerMap map = saved.Clone();
			map.controllerType = current.controllerType;
			map.controllerId = current.controllerId;
			return map;
		}
	}
}
