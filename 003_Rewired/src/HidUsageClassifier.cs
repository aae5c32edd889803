/// <summary>
/// Classifies an HID input control, given as a usage page plus a usage id, as an axis, a button or
/// a hat switch, and tests whole pages for axis support or device-specific use. IsAxisUsage and
/// IsButtonUsage switch on the page number and hand the usage id to one nested static class per
/// page, each of which tests it against fixed numeric ranges. The enums inside those classes name
/// the usage ids, but every test compares raw numbers. No state is kept, so any method can be
/// called in any order.
/// </summary>
internal class HidUsageClassifier {

	/// <summary>
	/// Page numbers for the four nested classes and the button page. Only IsHatSwitch reads these
	/// constants; the switches repeat the same values as literals, so a change here must be
	/// mirrored there.
	/// </summary>
	public const ushort GenericDesktopPage = 1;
	public const ushort SimulationPage = 2;
	public const ushort GameControlsPage = 5;
	public const ushort ButtonPage = 9;
	public const ushort ConsumerPage = 12;

	/// <summary>
	/// Returns true only when the page's own axis test accepts the usage. Any page not listed, such
	/// as 3, reaches the final return and gives false.
	/// </summary>
	public static bool IsAxisUsage(ushort usagePage, ushort usage) {
		ushort page = usagePage;
		switch (page) {
			case 1:
				return HidUsageClassifier.GenericDesktop.IsAxis(usage);
			case 2:
				return HidUsageClassifier.SimulationControls.IsSimulationAxis(usage);
			case 5:
				return HidUsageClassifier.GameControllerControls.IsGameAxis(usage);
			// Button-page usages are never axes, so page 9 falls through to false.
			case 9:
				break;
			// Dispatched, but IsConsumerAxis returns false for every usage, so page 12 never
			// yields an axis.
			case 12:
				return HidUsageClassifier.ConsumerControls.IsConsumerAxis(usage);
			default:
				break;
		}
		return false;
	}

	/// <summary>
	/// Mirrors IsAxisUsage, with the button tests instead. A usage can be accepted by neither
	/// method, as with the hat switch, so callers cannot treat "not an axis" as "button".
	/// </summary>
	public static bool IsButtonUsage(ushort usagePage, ushort usage) {
		ushort page = usagePage;
		switch (page) {
			case 1:
				return HidUsageClassifier.GenericDesktop.IsButton(usage);
			case 2:
				return HidUsageClassifier.SimulationControls.IsSimulationButton(usage);
			case 5:
				return HidUsageClassifier.GameControllerControls.IsGameButton(usage);
			// Every usage on the button page counts as a button, usage 0 included, with no range
			// check.
			case 9:
				return true;
			case 12:
				return HidUsageClassifier.ConsumerControls.IsConsumerButton(usage);
			default:
				break;
		}
		return false;
	}

	/// <summary>
	/// True for pages 1, 2 and 5 only. Page 12 is left out, which matches IsAxisUsage never finding
	/// an axis there.
	/// </summary>
	public static bool HasAxesPage(ushort usagePage) {
		if (usagePage == 1 || usagePage == 2 || usagePage == 5) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True for pages 2, 5, 9 and 12. Page 1 and any unlisted page give false.
	/// </summary>
	public static bool IsDeviceSpecificPage(ushort usagePage) {
		if (usagePage != 2 && usagePage != 5 && usagePage != 9 && usagePage != 12) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Matches only page 1, usage 57 (0x39, HatSwitch in GenericDesktopUsage). The generic desktop
	/// IsAxis and IsButton both reject 57, so a hat is found only through this method.
	/// </summary>
	public static bool IsHatSwitch(ushort usagePage, ushort usage) {
		if (usagePage != GenericDesktopPage)  return false;
		return usage == 0x39;
	}

	/// <summary>
	/// Tests for the generic desktop page (1): collection kinds that mark a game device, plus which
	/// usages are axes and which are buttons.
	/// </summary>
	[Rewired.CustomObfuscation(rename=false)]
	[Rewired.CustomClassObfuscation(renamePrivateMembers=true, renamePubIntMembers=false)]
	public static class GenericDesktop {

		/// <summary>
		/// True for Joystick (4), Gamepad (5) and MultiAxisController (8). Keyboard (6) and Keypad
		/// (7) are listed only to give false, the same as the default.
		/// </summary>
		public static bool IsJoystick(ushort usage) {
			switch (usage) {
				case 4:
				case 5:
				case 8:
					return true;
				case 6:
				case 7:
					break;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Axes are 48–56 (X through Wheel) and 64–70 (the DPad directions and the three reserved
		/// ids after them). HatSwitch (57) sits between these runs and is excluded.
		/// </summary>
		public static bool IsAxis(ushort usage) {
			switch (usage) {
				case 48:
				case 49:
				case 50:
				case 51:
				case 52:
				case 53:
				case 54:
				case 55:
				case 56:
				case 64:
				case 65:
				case 66:
				case 67:
				case 68:
				case 69:
				case 70:
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Buttons are StartStop (61), SelectPause (62) and the system D-pad ids 144–147. All other
		/// system controls, such as 128–143, give false.
		/// </summary>
		public static bool IsButton(ushort usage) {
			switch (usage) {
				case 61:
				case 62:
				case 144:
				case 145:
				case 146:
				case 147:
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Names for page-1 usage ids. Changing a value here does not change classification,
		/// because the tests above compare literals.
		/// </summary>
		public enum GenericDesktopUsage : ushort {
			Undefined = 0,
			Pointer = 1,
			Mouse = 2,
			Reserved3 = 3,
			Joystick = 4,
			Gamepad = 5,
			Keyboard = 6,
			Keypad = 7,
			MultiAxisController = 8,
			TabletSystemControls = 9,
			AxisX = 48,
			AxisY = 49,
			AxisZ = 50,
			AxisRx = 51,
			AxisRy = 52,
			AxisRz = 53,
			Slider = 54,
			Dial = 55,
			Wheel = 56,
			HatSwitch = 57,
			CountedBuffer = 58,
			ByteCount = 59,
			MotionWakeup = 60,
			StartStop = 61,
			SelectPause = 62,
			DPadUp = 64,
			DPadDown = 65,
			DPadRight = 66,
			DPadLeft = 67,
			ReservedUsage68 = 68,
			ReservedUsage69 = 69,
			ReservedUsage70 = 70,
			SystemControl = 128,
			SystemPowerDown = 129,
			SystemSleep = 130,
			SystemWakeUp = 131,
			SystemContextMenu = 132,
			SystemMainMenu = 133,
			SystemAppMenu = 134,
			SystemMenuHelp = 135,
			SystemMenuExit = 136,
			SystemMenuSelect = 137,
			SystemMenuRight = 138,
			SystemMenuLeft = 139,
			SystemMenuUp = 140,
			SystemMenuDown = 141,
			SystemColdRestart = 142,
			SystemWarmRestart = 143,
			SystemDpadUp = 144,
			SystemDpadDown = 145,
			SystemDpadRight = 146,
			SystemDpadLeft = 147,
			DockStation = 160,
			UndockStation = 161,
			SetupMenu = 162,
			SystemBreak = 163,
			SystemDebugBreak = 164,
			ApplicationBreak = 165,
			ApplicationDebugBreak = 166,
			SystemSpeakerMute = 167,
			SystemHibernate = 168,
			DisplayInvert = 176,
			DisplayInternal = 177,
			DisplayExternal = 178,
			DisplayBoth = 179,
			DisplayDual = 180,
			DisplayToggleIntExt = 181,
			DisplaySwapPrimary = 182,
			DisplayLcdAutoscale = 183
		}
	}

	public static class SimulationControls {

		/// <summary>
		/// Below 176 nothing on this page is an axis. Among 176–208, axes and buttons take turns,
		/// so the next line works as a list of ranges.
		/// </summary>
		public static bool IsSimulationAxis(ushort usage) {
			if (usage < 176) {
				return false;
			}
			// Axes are 176–178, 181–182, 184–187, 191 and 195–208. For example, 186 (LandingGear)
			// is accepted, 183 is rejected, and 209 fails the upper bound.
			if ((usage <= 208) && ((usage <= 178) || (usage == 181) || (usage == 182) || ((usage >= 184) && (usage <= 187)) || (usage == 191) || (usage >= 195))) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The buttons are the exact complement of the axes within 176–208, so every usage in that
		/// span belongs to exactly one of the two methods.
		/// </summary>
		public static bool IsSimulationButton(ushort usage) {
			if (usage < 179) {
				return false;
			}
			// The nested test reduces to 179, 180, 183, 188–190 and 192–194. The inner "usage >=
			// 179" repeats the guard above. For example, 189 (WeaponsArm) is true and 195
			// (Shifter) is false.
			if ((usage <= 194) && ((usage >= 179) && ((usage == 179) || ((usage == 180) || ((usage == 183) || ((usage >= 188) && ((usage <= 190) || ((usage >= 192) && (usage <= 194))))))))) {
				return true;
			}
			return false;
		}

		public enum SimulationUsage : ushort {
			Aileron = 176,
			AileronTrim = 177,
			AntiTorqueControl = 178,
			AutopilotEnable = 179,
			ChaffRelease = 180,
			CollectiveControl = 181,
			DiveBrake = 182,
			ElectronicCountermeasures = 183,
			FlightCommunications = 184,
			FlareRelease = 185,
			LandingGear = 186,
			ToeBrake = 187,
			Trigger = 188,
			WeaponsArm = 189,
			WeaponsSelect = 190,
			WingFlaps = 191,
			Accelerator = 192,
			Brake = 193,
			Clutch = 194,
			Shifter = 195,
			Steering = 196,
			TurretDirection = 197,
			BarrelElevation = 198,
			DivePlane = 199,
			Ballast = 200,
			BicycleCrank = 201,
			HandleBars = 202,
			FrontBrake = 203,
			RearBrake = 204,
			ReservedUsage205 = 205,
			ReservedUsage206 = 206,
			ReservedUsage207 = 207,
			ReservedUsage208 = 208
		}
	}

	public static class ConsumerControls {

		/// <summary>
		/// Always false. No consumer usage is treated as an axis, whatever its value.
		/// </summary>
		public static bool IsConsumerAxis(ushort usage) {
			return false;
		}

		/// <summary>
		/// Splits the id space into three bands: up to 245, 246–323, and above 323. Each band then
		/// lists its accepted ids. For example, 224 (Volume) and 225 (Balance) are rejected while
		/// 226 (MuteToggle) is accepted.
		/// </summary>
		public static bool IsConsumerButton(ushort usage) {
			if (usage <= 245) {
				return (usage >= 32 && usage <= 34)
					|| (usage >= 48 && usage <= 53)
					|| (usage >= 64 && usage <= 72)
					|| (usage >= 96 && usage <= 102)
					|| (usage >= 129 && usage <= 133)
					|| (usage >= 135 && usage <= 158)
					|| (usage >= 160 && usage <= 164)
					|| (usage >= 176 && usage <= 185)
					|| usage == 187
					|| usage == 188
					|| usage == 190
					|| (usage >= 192 && usage <= 206)
					|| usage == 226
					|| (usage >= 229 && usage <= 234)
					|| usage == 240
					|| (usage >= 242 && usage <= 245);
			}
			// In this band only 256, 258, 260, 262–264 and 323 are buttons. So 257 (FanSpeed)
			// gives false, and ids 246–255 give false.
			if (usage <= 323) {
				return usage == 256
					|| usage == 258
					|| usage == 260
					|| (usage >= 262 && usage <= 264)
					|| usage == 323;
			}
			// Above 323 the accepted ranges run to 572. Anything past that, including the enum's
			// Reserved value 65535, gives false. For example, 400 falls in 385–418 and is a
			// button, while 352 (SpeakerSystem) is not.
			return (usage >= 336 && usage <= 341)
				|| (usage >= 369 && usage <= 372)
				|| (usage >= 385 && usage <= 418)
				|| usage == 420
				|| usage == 421
				|| (usage >= 513 && usage <= 521)
				|| (usage >= 538 && usage <= 572);
		}

		public enum ConsumerUsage : ushort {
			ConsumerControl = 1,
			NumericKeyPad = 2,
			ProgrammableButtons = 3,
			Microphone = 32,
			Headphone = 33,
			Speaker = 34,
			Power = 48,
			Reset = 49,
			Sleep = 50,
			SleepMode = 51,
			Screenlock = 52,
			ContextMenu = 53,
			MenuPick = 54,
			VolumeUp = 64,
			VolumeDown = 65,
			Mute = 66,
			Play = 67,
			Pause = 68,
			Record = 69,
			FastForward = 70,
			Rewind = 71,
			NextTrack = 72,
			PreviousTrack = 96,
			StopTrack = 97,
			PlayPause = 98,
			Record2 = 99,
			Eject = 100,
			RandomPlay = 101,
			Shuffle = 102,
			Mute2 = 128,
			Repeat = 129,
			SlowTracking = 130,
			Reserved131 = 131,
			Reserved132 = 132,
			Reserved133 = 133,
			Reserved134 = 134,
			Reserved135 = 135,
			Reserved136 = 136,
			Reserved137 = 137,
			Reserved138 = 138,
			Reserved139 = 139,
			Reserved140 = 140,
			Reserved141 = 141,
			Reserved142 = 142,
			Reserved143 = 143,
			Reserved144 = 144,
			Reserved145 = 145,
			Reserved146 = 146,
			Reserved147 = 147,
			Reserved148 = 148,
			Reserved149 = 149,
			Reserved150 = 150,
			Reserved151 = 151,
			Reserved152 = 152,
			Reserved153 = 153,
			Reserved154 = 154,
			Reserved155 = 155,
			Reserved156 = 156,
			Reserved157 = 157,
			Reserved158 = 158,
			Reserved160 = 160,
			Reserved161 = 161,
			Reserved162 = 162,
			Reserved163 = 163,
			Reserved164 = 164,
			MediaPlay = 176,
			MediaPause = 177,
			MediaRecord = 178,
			MediaFastForward = 179,
			MediaRewind = 180,
			ScanNextTrack = 181,
			ScanPreviousTrack = 182,
			MediaStop = 183,
			MediaEject = 184,
			MediaRandomPlay = 185,
			SelectDisc = 186,
			EnterDisc = 187,
			MediaRepeat = 188,
			Tracking = 189,
			TrackNormal = 190,
			MediaSlowTracking = 191,
			FrameForward = 192,
			FrameBack = 193,
			Mark = 194,
			ClearMark = 195,
			RepeatFromMark = 196,
			ReturnToMark = 197,
			SearchMarkForward = 198,
			SearchMarkBackwards = 199,
			CounterReset = 200,
			ShowCounter = 201,
			TrackingIncrement = 202,
			TrackingDecrement = 203,
			StopEject = 204,
			MediaPlayPause = 205,
			PlaySkip = 206,
			Volume = 224,
			Balance = 225,
			MuteToggle = 226,
			Bass = 227,
			Treble = 228,
			BassBoost = 229,
			SurroundMode = 230,
			Loudness = 231,
			Mpx = 232,
			VolumeIncrement = 233,
			VolumeDecrement = 234,
			SpeedSelect = 240,
			PlaybackSpeed = 241,
			StandardPlay = 242,
			LongPlay = 243,
			ExtendedPlay = 244,
			Slow = 245,
			FanEnable = 256,
			FanSpeed = 257,
			LightEnable = 258,
			LightIlluminationLevel = 259,
			ClimateControlEnable = 260,
			RoomTemperature = 261,
			SecurityEnable = 262,
			FireAlarm = 263,
			PoliceAlarm = 264,
			BalanceRight = 336,
			BalanceLeft = 337,
			BassIncrement = 338,
			BassDecrement = 339,
			TrebleIncrement = 340,
			TrebleDecrement = 341,
			SpeakerSystem = 352,
			ChannelLeft = 353,
			ChannelRight = 354,
			ChannelCenter = 355,
			ChannelFront = 356,
			ChannelCenterFront = 357,
			ChannelSide = 358,
			ChannelSurround = 359,
			ChannelLowFrequencyEnhancement = 360,
			ChannelTop = 361,
			ChannelUnknown = 362,
			SubChannel = 368,
			SubChannelIncrement = 369,
			SubChannelDecrement = 370,
			AlternateAudioIncrement = 371,
			AlternateAudioDecrement = 372,
			ApplicationLaunchButtons = 384,
			LaunchButtonConfigTool = 385,
			ProgrammableButtonConfig = 386,
			ConsumerControlConfig = 387,
			WordProcessor = 388,
			TextEditor = 389,
			Spreadsheet = 390,
			GraphicsEditor = 391,
			PresentationApp = 392,
			DatabaseApp = 393,
			EmailReader = 394,
			Newsreader = 395,
			Voicemail = 396,
			ContactsAddressBook = 397,
			CalendarSchedule = 398,
			TaskProjectManager = 399,
			LogJournalTimecard = 400,
			CheckbookFinance = 401,
			Calculator = 402,
			AvCapturePlayback = 403,
			LocalMachineBrowser = 404,
			LanWanBrowser = 405,
			InternetBrowser = 406,
			RemoteNetworking = 407,
			NetworkConference = 408,
			NetworkChat = 409,
			TelephonyDialer = 410,
			Logon = 411,
			Logoff = 412,
			LogonLogoff = 413,
			TerminalLock = 414,
			ControlPanel = 415,
			CommandLineRun = 416,
			ProcessTaskManager = 417,
			SelectTaskApplication = 418,
			NextTaskApplication = 323,
			PreviousTaskApplication = 420,
			PreemptiveHaltTaskApplication = 421,
			GenericGuiApplicationControls = 512,
			New = 513,
			Open = 514,
			Close = 515,
			Exit = 516,
			Maximize = 517,
			Minimize = 518,
			Save = 519,
			Print = 520,
			Properties = 521,
			Undo = 538,
			Copy = 539,
			Cut = 540,
			Paste = 541,
			SelectAll = 542,
			Find = 543,
			FindAndReplace = 544,
			Search = 545,
			GoTo = 546,
			Home = 547,
			Back = 548,
			Forward = 549,
			Stop = 550,
			Refresh = 551,
			PreviousLink = 552,
			NextLink = 553,
			Bookmarks = 554,
			History = 555,
			Subscriptions = 556,
			ZoomIn = 557,
			ZoomOut = 558,
			Zoom = 559,
			FullScreenView = 560,
			NormalView = 561,
			ViewToggle = 562,
			ScrollUp = 563,
			ScrollDown = 564,
			Scroll = 565,
			PanLeft = 566,
			PanRight = 567,
			Pan = 568,
			NewWindow = 569,
			TileHorizontally = 570,
			TileVertically = 571,
			Format = 572,
			Reserved = ushort.MaxValue
		}
	}

	public static class GameControllerControls {

		/// <summary>
		/// Usages 33–41 break out of the switch and reach the final return true. Any other id takes
		/// the default and returns false, so GameTurn (32) is not an axis.
		/// </summary>
		public static bool IsGameAxis(ushort usage) {
			switch (usage) {
				case 33:
				case 34:
				case 35:
				case 36:
				case 37:
				case 38:
				case 39:
				case 40:
				case 41:
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Buttons are the contiguous ids 42–54. GameBallSwing (55) and GameBallPlay (57) give
		/// false.
		/// </summary>
		public static bool IsGameButton(ushort usage) {
			switch (usage) {
				case 42:
				case 43:
				case 44:
				case 45:
				case 46:
				case 47:
				case 48:
				case 49:
				case 50:
				case 51:
				case 52:
				case 53:
				case 54:
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Names for page-5 usage ids. The two tests above use literals, so these values do not
		/// take part in classification.
		/// </summary>
		public enum GameControllerUsage : ushort {
			GameController = 1,
			GamePad = 2,
			Pinball = 3,
			GameTurn = 32,
			GameSpinner = 33,
			GameStick = 34,
			GameFlightStick = 35,
			GameSteeringWheel = 36,
			Game3DController = 37,
			GameRollers = 38,
			GameGunDevice = 39,
			GamePointOfView = 40,
			GameTurnRight = 41,
			GameMoveForward = 42,
			GameMoveBackward = 43,
			GameMoveRight = 44,
			GameMoveLeft = 45,
			GameMoveUp = 46,
			GameMoveDown = 47,
			GameBallHit = 48,
			GameBallDribble = 49,
			GameBallStop = 50,
			GameBallRecovery = 51,
			GameBallControl = 52,
			GameBallDirection = 53,
			GameBallFire = 54,
			GameBallSwing = 55,
			GameBallPlay = 57,
			Reserved = ushort.MaxValue
		}
	}
}
