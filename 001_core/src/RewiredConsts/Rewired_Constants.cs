/*
 * Maps Rewired input actions, action categories, controller layouts and players to fixed integer
 * IDs, so game code can pass named constants instead of raw numbers. The attributes attach each
 * ID's category and friendly name for Rewired to read. Warnings for missing XML documentation are
 * turned off for these declarations and turned back on at the end.
 */
#pragma warning disable 1591
namespace RewiredConsts {
	public static class Action {
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Horizontal")]
		public const int Horizontal = 0;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Vertical")]
		public const int Vertical = 1;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="A Button")]
		public const int A_Button = 2;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="B Button")]
		public const int B_Button = 3;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Pause Button")]
		public const int Pause_Button = 4;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="QuickReassign")]
		public const int QuickReassign = 19;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Menu Navigation", friendlyName="Horizontal_Menu")]
		public const int Horizontal_Menu = 15;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Menu Navigation", friendlyName="Vertical_Menu")]
		public const int Vertical_Menu = 16;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Menu Navigation", friendlyName="Menu_Confirm")]
		public const int Menu_Confirm = 17;
		[Rewired.Dev.ActionIdFieldInfo(categoryName="Menu Navigation", friendlyName="Menu_Cancel")]
		public const int Menu_Cancel = 18;
	}
	public static class Category {
		/// <summary>
		/// Category IDs are not consecutive (0, 2, 4).
		/// </summary>
		public const int Default = 0;
		public const int Menu = 2;
		public const int Esc = 4;
	}
	public static class Layout {
		public static class CustomController {
			public const int Default = 0;
		}
		public static class Joystick {
			public const int Default = 0;
			/// <summary>
			/// System layout IDs differ by controller type: 1 for joysticks, 2 for keyboards.
			/// </summary>
			public const int System = 1;
		}
		public static class Keyboard {
			public const int Default = 0;
			public const int System = 2;
		}
		public static class Mouse {
			public const int Default = 0;
		}
	}
	public static class Player {
		[Rewired.Dev.PlayerIdFieldInfoAttribute(friendlyName="System")]
		public const int System = 9999999;
		[Rewired.Dev.PlayerIdFieldInfoAttribute(friendlyName="Player 1")]
		public const int P1 = 0;
		[Rewired.Dev.PlayerIdFieldInfoAttribute(friendlyName="Player 2")]
		public const int P2 = 1;
		[Rewired.Dev.PlayerIdFieldInfoAttribute(friendlyName="Player 3")]
		public const int P3 = 2;
		[Rewired.Dev.PlayerIdFieldInfoAttribute(friendlyName="Player 4")]
		public const int P4 = 3;
	}
}
#pragma warning restore 1591
