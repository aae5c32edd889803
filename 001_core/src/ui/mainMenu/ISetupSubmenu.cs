using core;
using player;
using UnityEngine;


namespace ui.mainMenu {
	
	public interface ISetupSubmenu {

		/// <summary>
		/// howToConfirmSetting receives the chosen setting as an int; howToCancel runs on cancel.
		/// </summary>
		void Initialize(string settingName, 
						Callbacks.VInt howToConfirmSetting, Callbacks.Void howToCancel, 
                         params PlayerProfile[] players);

		void Display();

		void Deselect();

		/// <summary>
		/// Bypasses MainMenu.CancelHit() and calls private method that would be called on such a hit
		/// </summary>
		void ForceCancel();
	}
}
