/*
 * These constants and structs mirror the numeric codes and binary layouts of the Linux input event
 * device interface, and the static methods build the request numbers used to query and control
 * such a device. The constants are grouped by event type. Ev* values say which family an
 * InputEvent belongs to, and the Key/Btn, Rel, Abs, Sw, Msc, Led, Rep, Snd and Ff groups give the
 * codes within each family. Most groups end in a Max and a Count, and the Count is used to size a
 * bitmask. The sequential structs match native memory so they can be marshaled to and from request
 * buffers; a force-feedback effect is an FfEffectHeader followed by one payload struct. The
 * *Request methods pass group 69, a command number and a size to IoctlNative, with read and write
 * variants sharing a number where a value can be both queried and set. Nothing here performs I/O
 * or keeps state: callers pass the returned number together with a buffer of the matching size.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

internal static class DeviceDescriptorLayouts
{
    private const int StructPack = 4;
    /// <summary>
    /// Declared as an int so it can be compared directly with the 4-byte value read through
    /// GetVersionRequest.
    /// </summary>
    public const int EventProtocolVersion = 65537;

    /// <summary>
    /// Property bit numbers tested in the bitmask read through GetPropRequest: bit n sits in byte n
    /// / 8. PropCount 32 needs (32 + 7) / 8 = 4 bytes.
    /// </summary>
    public const ushort PropPointer = 0;
    public const ushort PropDirect = 1;
    public const ushort PropButtonPad = 2;
    public const ushort PropSemiMultiTouch = 3;
    public const ushort PropTopButtonPad = 4;
    /// <summary>
    /// Each group below ends with a Max equal to its highest allowed code, and most also have a
    /// Count of Max + 1. Count sizes a bitmask and is not the number of named codes, so gaps and
    /// aliases do not change it.
    /// </summary>
    public const ushort PropMax = 31;
    public const ushort PropCount = 32;

    /// <summary>
    /// Event types, used in InputEvent.Type and as the eventType of GetBitRequest. Numbers 6 to 16
    /// and 19 have no name here, so a loop from 0 to EvMax must expect set bits that match no
    /// constant.
    /// </summary>
    public const ushort EvSyn = 0;
    public const ushort EvKey = 1;
    public const ushort EvRel = 2;
    public const ushort EvAbs = 3;
    public const ushort EvMsc = 4;
    public const ushort EvSw = 5;
    public const ushort EvLed = 17;
    public const ushort EvSnd = 18;
    public const ushort EvRep = 20;
    public const ushort EvFf = 21;
    public const ushort EvPwr = 22;
    public const ushort EvFfStatus = 23;
    public const ushort EvMax = 31;
    /// <summary>
    /// A type bitmask read with GetBitRequest(0, n) covers these 32 types. Bit n set means the
    /// device reports event type n.
    /// </summary>
    public const ushort EvCount = 32;

    /// <summary>
    /// Codes carried in InputEvent.Code when Type is EvSyn. SynCount 16 gives a 2-byte bitmask.
    /// </summary>
    public const ushort SynReport = 0;
    public const ushort SynConfig = 1;
    public const ushort SynMultiTouchReport = 2;
    public const ushort SynDropped = 3;
    public const ushort SynMax = 15;
    public const ushort SynCount = 16;

    /// <summary>
    /// Key codes for EvKey events. They are not contiguous: 84 and 195 to 199 have no name here, so
    /// code that walks keys should step by number up to KeyMax rather than over these constants.
    /// </summary>
    public const ushort KeyReserved = 0;
    public const ushort KeyEsc = 1;
    public const ushort Key1 = 2;
    public const ushort Key2 = 3;
    public const ushort Key3 = 4;
    public const ushort Key4 = 5;
    public const ushort Key5 = 6;
    public const ushort Key6 = 7;
    public const ushort Key7 = 8;
    public const ushort Key8 = 9;
    public const ushort Key9 = 10;
    public const ushort Key0 = 11;
    public const ushort KeyMinus = 12;
    public const ushort KeyEqual = 13;
    public const ushort KeyBackspace = 14;
    public const ushort KeyTab = 15;
    public const ushort KeyQ = 16;
    public const ushort KeyW = 17;
    public const ushort KeyE = 18;
    public const ushort KeyR = 19;
    public const ushort KeyT = 20;
    public const ushort KeyY = 21;
    public const ushort KeyU = 22;
    public const ushort KeyI = 23;
    public const ushort KeyO = 24;
    public const ushort KeyP = 25;
    public const ushort KeyLeftBrace = 26;
    public const ushort KeyRightBrace = 27;
    public const ushort KeyEnter = 28;
    public const ushort KeyLeftCtrl = 29;
    public const ushort KeyA = 30;
    public const ushort KeyS = 31;
    public const ushort KeyD = 32;
    public const ushort KeyF = 33;
    public const ushort KeyG = 34;
    public const ushort KeyH = 35;
    public const ushort KeyJ = 36;
    public const ushort KeyK = 37;
    public const ushort KeyL = 38;
    public const ushort KeySemicolon = 39;
    public const ushort KeyApostrophe = 40;
    public const ushort KeyGrave = 41;
    public const ushort KeyLeftShift = 42;
    public const ushort KeyBackslash = 43;
    public const ushort KeyZ = 44;
    public const ushort KeyX = 45;
    public const ushort KeyC = 46;
    public const ushort KeyV = 47;
    public const ushort KeyB = 48;
    public const ushort KeyN = 49;
    public const ushort KeyM = 50;
    public const ushort KeyComma = 51;
    public const ushort KeyDot = 52;
    public const ushort KeySlash = 53;
    public const ushort KeyRightShift = 54;
    public const ushort KeyKeypadAsterisk = 55;
    public const ushort KeyLeftAlt = 56;
    public const ushort KeySpace = 57;
    public const ushort KeyCapsLock = 58;
    public const ushort KeyF1 = 59;
    public const ushort KeyF2 = 60;
    public const ushort KeyF3 = 61;
    public const ushort KeyF4 = 62;
    public const ushort KeyF5 = 63;
    public const ushort KeyF6 = 64;
    public const ushort KeyF7 = 65;
    public const ushort KeyF8 = 66;
    public const ushort KeyF9 = 67;
    public const ushort KeyF10 = 68;
    public const ushort KeyNumLock = 69;
    public const ushort KeyScrollLock = 70;
    public const ushort KeyKeypad7 = 71;
    public const ushort KeyKeypad8 = 72;
    public const ushort KeyKeypad9 = 73;
    public const ushort KeyKeypadMinus = 74;
    public const ushort KeyKeypad4 = 75;
    public const ushort KeyKeypad5 = 76;
    public const ushort KeyKeypad6 = 77;
    public const ushort KeyKeypadPlus = 78;
    public const ushort KeyKeypad1 = 79;
    public const ushort KeyKeypad2 = 80;
    public const ushort KeyKeypad3 = 81;
    public const ushort KeyKeypad0 = 82;
    public const ushort KeyKeypadDot = 83;
    public const ushort KeyZenkakuHankaku = 85;
    public const ushort Key102nd = 86;
    public const ushort KeyF11 = 87;
    public const ushort KeyF12 = 88;
    public const ushort KeyRo = 89;
    public const ushort KeyKatakana = 90;
    public const ushort KeyHiragana = 91;
    public const ushort KeyHenkan = 92;
    public const ushort KeyKatakanaHiragana = 93;
    public const ushort KeyMuhenkan = 94;
    public const ushort KeyKeypadJpComma = 95;
    public const ushort KeyKeypadEnter = 96;
    public const ushort KeyRightCtrl = 97;
    public const ushort KeyKeypadSlash = 98;
    public const ushort KeySysRq = 99;
    public const ushort KeyRightAlt = 100;
    public const ushort KeyLineFeed = 101;
    public const ushort KeyHome = 102;
    public const ushort KeyUp = 103;
    public const ushort KeyPageUp = 104;
    public const ushort KeyLeft = 105;
    public const ushort KeyRight = 106;
    public const ushort KeyEnd = 107;
    public const ushort KeyDown = 108;
    public const ushort KeyPageDown = 109;
    public const ushort KeyInsert = 110;
    public const ushort KeyDelete = 111;
    public const ushort KeyMacro = 112;
    public const ushort KeyMute = 113;
    public const ushort KeyVolumeDown = 114;
    public const ushort KeyVolumeUp = 115;
    public const ushort KeyPower = 116;
    public const ushort KeyKeypadEqual = 117;
    public const ushort KeyKeypadPlusMinus = 118;
    public const ushort KeyPause = 119;
    public const ushort KeyScale = 120;
    public const ushort KeyKeypadComma = 121;
    public const ushort KeyHangeul = 122;
    /// <summary>
    /// Same value as KeyHangeul: two names for code 122. Because both are const, a switch cannot
    /// use them as separate case labels, since that is a duplicate label.
    /// </summary>
    public const ushort KeyHanguel = 122;
    public const ushort KeyHanja = 123;
    public const ushort KeyYen = 124;
    public const ushort KeyLeftMeta = 125;
    public const ushort KeyRightMeta = 126;
    public const ushort KeyCompose = 127;
    public const ushort KeyStop = 128;
    public const ushort KeyAgain = 129;
    public const ushort KeyProps = 130;
    public const ushort KeyUndo = 131;
    public const ushort KeyFront = 132;
    public const ushort KeyCopy = 133;
    public const ushort KeyOpen = 134;
    public const ushort KeyPaste = 135;
    public const ushort KeyFind = 136;
    public const ushort KeyCut = 137;
    public const ushort KeyHelp = 138;
    public const ushort KeyMenu = 139;
    public const ushort KeyCalc = 140;
    public const ushort KeySetup = 141;
    public const ushort KeySleep = 142;
    public const ushort KeyWakeUp = 143;
    public const ushort KeyFile = 144;
    public const ushort KeySendFile = 145;
    public const ushort KeyDeleteFile = 146;
    public const ushort KeyXfer = 147;
    public const ushort KeyProg1 = 148;
    public const ushort KeyProg2 = 149;
    public const ushort KeyWww = 150;
    public const ushort KeyMsDos = 151;
    public const ushort KeyCoffee = 152;
    /// <summary>
    /// Alias of KeyCoffee at 152, with the same switch restriction as the other paired names.
    /// </summary>
    public const ushort KeyScreenLock = 152;
    public const ushort KeyRotateDisplay = 153;
    public const ushort KeyCycleWindows = 154;
    public const ushort KeyMail = 155;
    public const ushort KeyBookmarks = 156;
    public const ushort KeyComputer = 157;
    public const ushort KeyBack = 158;
    public const ushort KeyForward = 159;
    public const ushort KeyCloseCd = 160;
    public const ushort KeyEjectCd = 161;
    public const ushort KeyEjectCloseCd = 162;
    public const ushort KeyNextSong = 163;
    public const ushort KeyPlayPause = 164;
    public const ushort KeyPreviousSong = 165;
    public const ushort KeyStopCd = 166;
    public const ushort KeyRecord = 167;
    public const ushort KeyRewind = 168;
    public const ushort KeyPhone = 169;
    public const ushort KeyIso = 170;
    public const ushort KeyConfig = 171;
    public const ushort KeyHomePage = 172;
    public const ushort KeyRefresh = 173;
    public const ushort KeyExit = 174;
    public const ushort KeyMove = 175;
    public const ushort KeyEdit = 176;
    public const ushort KeyScrollUp = 177;
    public const ushort KeyScrollDown = 178;
    public const ushort KeyKeypadLeftParen = 179;
    public const ushort KeyKeypadRightParen = 180;
    public const ushort KeyNew = 181;
    public const ushort KeyRedo = 182;
    public const ushort KeyF13 = 183;
    public const ushort KeyF14 = 184;
    public const ushort KeyF15 = 185;
    public const ushort KeyF16 = 186;
    public const ushort KeyF17 = 187;
    public const ushort KeyF18 = 188;
    public const ushort KeyF19 = 189;
    public const ushort KeyF20 = 190;
    public const ushort KeyF21 = 191;
    public const ushort KeyF22 = 192;
    public const ushort KeyF23 = 193;
    public const ushort KeyF24 = 194;
    public const ushort KeyPlayCd = 200;
    public const ushort KeyPauseCd = 201;
    public const ushort KeyProg3 = 202;
    public const ushort KeyProg4 = 203;
    public const ushort KeyDashboard = 204;
    public const ushort KeySuspend = 205;
    public const ushort KeyClose = 206;
    public const ushort KeyPlay = 207;
    public const ushort KeyFastForward = 208;
    public const ushort KeyBassBoost = 209;
    public const ushort KeyPrint = 210;
    public const ushort KeyHp = 211;
    public const ushort KeyCamera = 212;
    public const ushort KeySound = 213;
    public const ushort KeyQuestion = 214;
    public const ushort KeyEmail = 215;
    public const ushort KeyChat = 216;
    public const ushort KeySearch = 217;
    public const ushort KeyConnect = 218;
    public const ushort KeyFinance = 219;
    public const ushort KeySport = 220;
    public const ushort KeyShop = 221;
    public const ushort KeyAltErase = 222;
    public const ushort KeyCancel = 223;
    public const ushort KeyBrightnessDown = 224;
    public const ushort KeyBrightnessUp = 225;
    public const ushort KeyMedia = 226;
    public const ushort KeySwitchVideoMode = 227;
    public const ushort KeyKbdIllumToggle = 228;
    public const ushort KeyKbdIllumDown = 229;
    public const ushort KeyKbdIllumUp = 230;
    public const ushort KeySend = 231;
    public const ushort KeyReply = 232;
    public const ushort KeyForwardMail = 233;
    public const ushort KeySave = 234;
    public const ushort KeyDocuments = 235;
    public const ushort KeyBattery = 236;
    public const ushort KeyBluetooth = 237;
    public const ushort KeyWlan = 238;
    public const ushort KeyUwb = 239;
    public const ushort KeyUnknown = 240;
    public const ushort KeyVideoNext = 241;
    public const ushort KeyVideoPrev = 242;
    public const ushort KeyBrightnessCycle = 243;
    public const ushort KeyBrightnessAuto = 244;
    public const ushort KeyDisplayOff = 245;
    public const ushort KeyWwan = 246;
    /// <summary>
    /// Alias of KeyWwan at 246.
    /// </summary>
    public const ushort KeyWimax = 246;
    public const ushort KeyRfKill = 247;
    public const ushort KeyMicMute = 248;

    /// <summary>
    /// Button codes share the EvKey code space with keys. BtnMisc, BtnMouse, BtnJoystick,
    /// BtnGamepad, BtnDigi and BtnWheel mark the first code of a block and equal its first member,
    /// so BtnMisc and Btn0 are both 256. A range test such as code &gt;= BtnJoystick &amp;&amp;
    /// code &lt; BtnGamepad selects 288 to 303.
    /// </summary>
    public const ushort BtnMisc = 256;
    public const ushort Btn0 = 256;
    public const ushort Btn1 = 257;
    public const ushort Btn2 = 258;
    public const ushort Btn3 = 259;
    public const ushort Btn4 = 260;
    public const ushort Btn5 = 261;
    public const ushort Btn6 = 262;
    public const ushort Btn7 = 263;
    public const ushort Btn8 = 264;
    public const ushort Btn9 = 265;
    public const ushort BtnMouse = 272;
    public const ushort BtnLeft = 272;
    public const ushort BtnRight = 273;
    public const ushort BtnMiddle = 274;
    public const ushort BtnSide = 275;
    public const ushort BtnExtra = 276;
    public const ushort BtnForward = 277;
    public const ushort BtnBack = 278;
    public const ushort BtnTask = 279;
    /// <summary>
    /// Joystick buttons run from 288 to 299, plus BtnDead at 303; 300 to 302 are unnamed.
    /// </summary>
    public const ushort BtnJoystick = 288;
    public const ushort BtnTrigger = 288;
    public const ushort BtnThumb = 289;
    public const ushort BtnThumb2 = 290;
    public const ushort BtnTop = 291;
    public const ushort BtnTop2 = 292;
    public const ushort BtnPinkie = 293;
    public const ushort BtnBase = 294;
    public const ushort BtnBase2 = 295;
    public const ushort BtnBase3 = 296;
    public const ushort BtnBase4 = 297;
    public const ushort BtnBase5 = 298;
    public const ushort BtnBase6 = 299;
    public const ushort BtnDead = 303;
    /// <summary>
    /// Compass names and letter names are aliases: South and A are both 304, and East and B are
    /// both 305. North equals BtnX at 307 and West equals BtnY at 308, so North pairs with X, not
    /// Y.
    /// </summary>
    public const ushort BtnGamepad = 304;
    public const ushort BtnSouth = 304;
    public const ushort BtnA = 304;
    public const ushort BtnEast = 305;
    public const ushort BtnB = 305;
    public const ushort BtnC = 306;
    public const ushort BtnNorth = 307;
    public const ushort BtnX = 307;
    public const ushort BtnWest = 308;
    public const ushort BtnY = 308;
    public const ushort BtnZ = 309;
    public const ushort BtnTl = 310;
    public const ushort BtnTr = 311;
    public const ushort BtnTl2 = 312;
    public const ushort BtnTr2 = 313;
    public const ushort BtnSelect = 314;
    public const ushort BtnStart = 315;
    public const ushort BtnMode = 316;
    public const ushort BtnThumbL = 317;
    public const ushort BtnThumbR = 318;
    public const ushort BtnDigi = 320;
    public const ushort BtnToolPen = 320;
    public const ushort BtnToolRubber = 321;
    public const ushort BtnToolBrush = 322;
    public const ushort BtnToolPencil = 323;
    public const ushort BtnToolAirbrush = 324;
    public const ushort BtnToolFinger = 325;
    public const ushort BtnToolMouse = 326;
    public const ushort BtnToolLens = 327;
    public const ushort BtnToolQuintTap = 328;
    public const ushort BtnTouch = 330;
    public const ushort BtnStylus = 331;
    public const ushort BtnStylus2 = 332;
    public const ushort BtnToolDoubleTap = 333;
    public const ushort BtnToolTripleTap = 334;
    public const ushort BtnToolQuadTap = 335;
    /// <summary>
    /// BtnWheel equals BtnGearDown at 336, and this last button block ends at 337.
    /// </summary>
    public const ushort BtnWheel = 336;
    public const ushort BtnGearDown = 336;
    public const ushort BtnGearUp = 337;

    /// <summary>
    /// From 352 the codes are keys again rather than buttons. They are still EvKey codes below
    /// KeyCount, so the same key bitmask covers them.
    /// </summary>
    public const ushort KeyOk = 352;
    public const ushort KeySelect = 353;
    public const ushort KeyGoto = 354;
    public const ushort KeyClear = 355;
    public const ushort KeyPower2 = 356;
    public const ushort KeyOption = 357;
    public const ushort KeyInfo = 358;
    public const ushort KeyTime = 359;
    public const ushort KeyVendor = 360;
    public const ushort KeyArchive = 361;
    public const ushort KeyProgram = 362;
    public const ushort KeyChannel = 363;
    public const ushort KeyFavorites = 364;
    public const ushort KeyEpg = 365;
    public const ushort KeyPvr = 366;
    public const ushort KeyMhp = 367;
    public const ushort KeyLanguage = 368;
    public const ushort KeyTitle = 369;
    public const ushort KeySubtitle = 370;
    public const ushort KeyAngle = 371;
    public const ushort KeyZoom = 372;
    public const ushort KeyMode = 373;
    public const ushort KeyKeyboard = 374;
    public const ushort KeyScreen = 375;
    public const ushort KeyPc = 376;
    public const ushort KeyTv = 377;
    public const ushort KeyTv2 = 378;
    public const ushort KeyVcr = 379;
    public const ushort KeyVcr2 = 380;
    public const ushort KeySat = 381;
    public const ushort KeySat2 = 382;
    public const ushort KeyCd = 383;
    public const ushort KeyTape = 384;
    public const ushort KeyRadio = 385;
    public const ushort KeyTuner = 386;
    public const ushort KeyPlayer = 387;
    public const ushort KeyText = 388;
    public const ushort KeyDvd = 389;
    public const ushort KeyAux = 390;
    public const ushort KeyMp3 = 391;
    public const ushort KeyAudio = 392;
    public const ushort KeyVideo = 393;
    public const ushort KeyDirectory = 394;
    public const ushort KeyList = 395;
    public const ushort KeyMemo = 396;
    public const ushort KeyCalendar = 397;
    public const ushort KeyRed = 398;
    public const ushort KeyGreen = 399;
    public const ushort KeyYellow = 400;
    public const ushort KeyBlue = 401;
    public const ushort KeyChannelUp = 402;
    public const ushort KeyChannelDown = 403;
    public const ushort KeyFirst = 404;
    public const ushort KeyLast = 405;
    public const ushort KeyAb = 406;
    public const ushort KeyNext = 407;
    public const ushort KeyRestart = 408;
    public const ushort KeySlow = 409;
    public const ushort KeyShuffle = 410;
    public const ushort KeyBreak = 411;
    public const ushort KeyPrevious = 412;
    public const ushort KeyDigits = 413;
    public const ushort KeyTeen = 414;
    public const ushort KeyTwen = 415;
    public const ushort KeyVideoPhone = 416;
    public const ushort KeyGames = 417;
    public const ushort KeyZoomIn = 418;
    public const ushort KeyZoomOut = 419;
    public const ushort KeyZoomReset = 420;
    public const ushort KeyWordProcessor = 421;
    public const ushort KeyEditor = 422;
    public const ushort KeySpreadsheet = 423;
    public const ushort KeyGraphicsEditor = 424;
    public const ushort KeyPresentation = 425;
    public const ushort KeyDatabase = 426;
    public const ushort KeyNews = 427;
    public const ushort KeyVoiceMail = 428;
    public const ushort KeyAddressBook = 429;
    public const ushort KeyMessenger = 430;
    public const ushort KeyDisplayToggle = 431;
    public const ushort KeySpellCheck = 432;
    public const ushort KeyLogOff = 433;
    public const ushort KeyDollar = 434;
    public const ushort KeyEuro = 435;
    public const ushort KeyFrameBack = 436;
    public const ushort KeyFrameForward = 437;
    public const ushort KeyContextMenu = 438;
    public const ushort KeyMediaRepeat = 439;
    public const ushort KeyTenChannelsUp = 440;
    public const ushort KeyTenChannelsDown = 441;
    public const ushort KeyImages = 442;
    public const ushort KeyDeleteEndOfLine = 448;
    public const ushort KeyDeleteEndOfScreen = 449;
    public const ushort KeyInsertLine = 450;
    public const ushort KeyDeleteLine = 451;
    public const ushort KeyFn = 464;
    public const ushort KeyFnEsc = 465;
    public const ushort KeyFnF1 = 466;
    public const ushort KeyFnF2 = 467;
    public const ushort KeyFnF3 = 468;
    public const ushort KeyFnF4 = 469;
    public const ushort KeyFnF5 = 470;
    public const ushort KeyFnF6 = 471;
    public const ushort KeyFnF7 = 472;
    public const ushort KeyFnF8 = 473;
    public const ushort KeyFnF9 = 474;
    public const ushort KeyFnF10 = 475;
    public const ushort KeyFnF11 = 476;
    public const ushort KeyFnF12 = 477;
    public const ushort KeyFn1 = 478;
    public const ushort KeyFn2 = 479;
    public const ushort KeyFnD = 480;
    public const ushort KeyFnE = 481;
    public const ushort KeyFnF = 482;
    public const ushort KeyFnS = 483;
    public const ushort KeyFnB = 484;
    public const ushort KeyBrailleDot1 = 497;
    public const ushort KeyBrailleDot2 = 498;
    public const ushort KeyBrailleDot3 = 499;
    public const ushort KeyBrailleDot4 = 500;
    public const ushort KeyBrailleDot5 = 501;
    public const ushort KeyBrailleDot6 = 502;
    public const ushort KeyBrailleDot7 = 503;
    public const ushort KeyBrailleDot8 = 504;
    public const ushort KeyBrailleDot9 = 505;
    public const ushort KeyBrailleDot10 = 506;
    public const ushort KeyNumeric0 = 512;
    public const ushort KeyNumeric1 = 513;
    public const ushort KeyNumeric2 = 514;
    public const ushort KeyNumeric3 = 515;
    public const ushort KeyNumeric4 = 516;
    public const ushort KeyNumeric5 = 517;
    public const ushort KeyNumeric6 = 518;
    public const ushort KeyNumeric7 = 519;
    public const ushort KeyNumeric8 = 520;
    public const ushort KeyNumeric9 = 521;
    public const ushort KeyNumericStar = 522;
    public const ushort KeyNumericPound = 523;
    public const ushort KeyCameraFocus = 528;
    public const ushort KeyWpsButton = 529;
    public const ushort KeyTouchpadToggle = 530;
    public const ushort KeyTouchpadOn = 531;
    public const ushort KeyTouchpadOff = 532;
    public const ushort KeyCameraZoomIn = 533;
    public const ushort KeyCameraZoomOut = 534;
    public const ushort KeyCameraUp = 535;
    public const ushort KeyCameraDown = 536;
    public const ushort KeyCameraLeft = 537;
    public const ushort KeyCameraRight = 538;
    public const ushort KeyAttendantOn = 539;
    public const ushort KeyAttendantOff = 540;
    public const ushort KeyAttendantToggle = 541;
    public const ushort KeyLightsToggle = 542;
    /// <summary>
    /// The directional-pad buttons sit at 544 to 547, among key codes. A test that treats only 256
    /// to 351 as buttons misses them.
    /// </summary>
    public const ushort BtnDpadUp = 544;
    public const ushort BtnDpadDown = 545;
    public const ushort BtnDpadLeft = 546;
    public const ushort BtnDpadRight = 547;
    public const ushort KeyAlsToggle = 560;
    /// <summary>
    /// BtnTriggerHappy and BtnTriggerHappy1 both equal 704. The 40 numbered buttons run to 743,
    /// still below KeyMax 767.
    /// </summary>
    public const ushort BtnTriggerHappy = 704;
    public const ushort BtnTriggerHappy1 = 704;
    public const ushort BtnTriggerHappy2 = 705;
    public const ushort BtnTriggerHappy3 = 706;
    public const ushort BtnTriggerHappy4 = 707;
    public const ushort BtnTriggerHappy5 = 708;
    public const ushort BtnTriggerHappy6 = 709;
    public const ushort BtnTriggerHappy7 = 710;
    public const ushort BtnTriggerHappy8 = 711;
    public const ushort BtnTriggerHappy9 = 712;
    public const ushort BtnTriggerHappy10 = 713;
    public const ushort BtnTriggerHappy11 = 714;
    public const ushort BtnTriggerHappy12 = 715;
    public const ushort BtnTriggerHappy13 = 716;
    public const ushort BtnTriggerHappy14 = 717;
    public const ushort BtnTriggerHappy15 = 718;
    public const ushort BtnTriggerHappy16 = 719;
    public const ushort BtnTriggerHappy17 = 720;
    public const ushort BtnTriggerHappy18 = 721;
    public const ushort BtnTriggerHappy19 = 722;
    public const ushort BtnTriggerHappy20 = 723;
    public const ushort BtnTriggerHappy21 = 724;
    public const ushort BtnTriggerHappy22 = 725;
    public const ushort BtnTriggerHappy23 = 726;
    public const ushort BtnTriggerHappy24 = 727;
    public const ushort BtnTriggerHappy25 = 728;
    public const ushort BtnTriggerHappy26 = 729;
    public const ushort BtnTriggerHappy27 = 730;
    public const ushort BtnTriggerHappy28 = 731;
    public const ushort BtnTriggerHappy29 = 732;
    public const ushort BtnTriggerHappy30 = 733;
    public const ushort BtnTriggerHappy31 = 734;
    public const ushort BtnTriggerHappy32 = 735;
    public const ushort BtnTriggerHappy33 = 736;
    public const ushort BtnTriggerHappy34 = 737;
    public const ushort BtnTriggerHappy35 = 738;
    public const ushort BtnTriggerHappy36 = 739;
    public const ushort BtnTriggerHappy37 = 740;
    public const ushort BtnTriggerHappy38 = 741;
    public const ushort BtnTriggerHappy39 = 742;
    public const ushort BtnTriggerHappy40 = 743;
    /// <summary>
    /// Equals KeyMute at 113 and names no key of its own.
    /// </summary>
    public const ushort KeyMinInteresting = 113;
    public const ushort KeyMax = 767;
    /// <summary>
    /// KeyCount 768 covers keys and buttons together. (768 + 7) / 8 = 96 bytes is the size for
    /// GetBitRequest(EvKey, 96), and the same as 12 values of 64 bits.
    /// </summary>
    public const ushort KeyCount = 768;

    /// <summary>
    /// Relative axes for EvRel events, where Value is a change rather than a position. RelCount 16
    /// gives a 2-byte bitmask.
    /// </summary>
    public const ushort RelX = 0;
    public const ushort RelY = 1;
    public const ushort RelZ = 2;
    public const ushort RelRx = 3;
    public const ushort RelRy = 4;
    public const ushort RelRz = 5;
    public const ushort RelHorizontalWheel = 6;
    public const ushort RelDial = 7;
    public const ushort RelWheel = 8;
    public const ushort RelMisc = 9;
    public const ushort RelMax = 15;
    public const ushort RelCount = 16;

    /// <summary>
    /// Absolute axes for EvAbs events. Each code set in the EvAbs bitmask has its own InputAbsInfo
    /// range. Codes 11 to 15, 29 to 31, 33 to 39 and 41 to 46 have no name here.
    /// </summary>
    public const ushort AbsX = 0;
    public const ushort AbsY = 1;
    public const ushort AbsZ = 2;
    public const ushort AbsRx = 3;
    public const ushort AbsRy = 4;
    public const ushort AbsRz = 5;
    public const ushort AbsThrottle = 6;
    public const ushort AbsRudder = 7;
    public const ushort AbsWheel = 8;
    public const ushort AbsGas = 9;
    public const ushort AbsBrake = 10;
    /// <summary>
    /// Hats come in X/Y pairs: hat n is at 16 + 2n and 17 + 2n, so AbsHat2X is 20 and AbsHat2Y is
    /// 21.
    /// </summary>
    public const ushort AbsHat0X = 16;
    public const ushort AbsHat0Y = 17;
    public const ushort AbsHat1X = 18;
    public const ushort AbsHat1Y = 19;
    public const ushort AbsHat2X = 20;
    public const ushort AbsHat2Y = 21;
    public const ushort AbsHat3X = 22;
    public const ushort AbsHat3Y = 23;
    public const ushort AbsPressure = 24;
    public const ushort AbsDistance = 25;
    public const ushort AbsTiltX = 26;
    public const ushort AbsTiltY = 27;
    public const ushort AbsToolWidth = 28;
    public const ushort AbsVolume = 32;
    public const ushort AbsMisc = 40;
    /// <summary>
    /// Multi-touch codes occupy 47 to 61. AbsMtSlot selects which contact the multi-touch values
    /// that follow describe.
    /// </summary>
    public const ushort AbsMtSlot = 47;
    public const ushort AbsMtTouchMajor = 48;
    public const ushort AbsMtTouchMinor = 49;
    public const ushort AbsMtWidthMajor = 50;
    public const ushort AbsMtWidthMinor = 51;
    public const ushort AbsMtOrientation = 52;
    public const ushort AbsMtPositionX = 53;
    public const ushort AbsMtPositionY = 54;
    public const ushort AbsMtToolType = 55;
    public const ushort AbsMtBlobId = 56;
    public const ushort AbsMtTrackingId = 57;
    public const ushort AbsMtPressure = 58;
    public const ushort AbsMtDistance = 59;
    public const ushort AbsMtToolX = 60;
    public const ushort AbsMtToolY = 61;
    public const ushort AbsMax = 63;
    /// <summary>
    /// The absolute bitmask is 64 bits (8 bytes). Per-axis ranges are read one at a time with
    /// GetAbsRequest(axis), where axis is 0 to 63.
    /// </summary>
    public const ushort AbsCount = 64;

    /// <summary>
    /// Switch codes for EvSw events. Their current state is read as a 2-byte bitmask (SwCount 16)
    /// through GetSwitchStateRequest.
    /// </summary>
    public const ushort SwLid = 0;
    public const ushort SwTabletMode = 1;
    public const ushort SwHeadphoneInsert = 2;
    public const ushort SwRfKillAll = 3;
    /// <summary>
    /// Alias of SwRfKillAll at 3.
    /// </summary>
    public const ushort SwRadio = 3;
    public const ushort SwMicrophoneInsert = 4;
    public const ushort SwDock = 5;
    public const ushort SwLineOutInsert = 6;
    public const ushort SwJackPhysicalInsert = 7;
    public const ushort SwVideoOutInsert = 8;
    public const ushort SwCameraLensCover = 9;
    public const ushort SwKeypadSlide = 10;
    public const ushort SwFrontProximity = 11;
    public const ushort SwRotateLock = 12;
    public const ushort SwLineInInsert = 13;
    public const ushort SwMuteDevice = 14;
    public const ushort SwMax = 15;
    public const ushort SwCount = 16;

    /// <summary>
    /// Misc codes for EvMsc. MscCount 8 fits in one byte.
    /// </summary>
    public const ushort MscSerial = 0;
    public const ushort MscPulseLed = 1;
    public const ushort MscGesture = 2;
    public const ushort MscRaw = 3;
    public const ushort MscScan = 4;
    public const ushort MscTimestamp = 5;
    public const ushort MscMax = 7;
    public const ushort MscCount = 8;

    /// <summary>
    /// LED codes for EvLed. They are also bit numbers in the bitmask read through
    /// GetLedStateRequest, which needs (16 + 7) / 8 = 2 bytes.
    /// </summary>
    public const ushort LedNumLock = 0;
    public const ushort LedCapsLock = 1;
    public const ushort LedScrollLock = 2;
    public const ushort LedCompose = 3;
    public const ushort LedKana = 4;
    public const ushort LedSleep = 5;
    public const ushort LedSuspend = 6;
    public const ushort LedMute = 7;
    public const ushort LedMisc = 8;
    public const ushort LedMail = 9;
    public const ushort LedCharging = 10;
    public const ushort LedMax = 15;
    public const ushort LedCount = 16;

    /// <summary>
    /// Indices into the two 4-byte ints read by GetRepeatRequest and written by SetRepeatRequest:
    /// RepCount 2 times 4 bytes is the 8 encoded there.
    /// </summary>
    public const ushort RepDelay = 0;
    public const ushort RepPeriod = 1;
    public const ushort RepMax = 1;
    public const ushort RepCount = 2;

    /// <summary>
    /// Sound codes for EvSnd. GetSoundStateRequest needs one byte for SndCount 8.
    /// </summary>
    public const ushort SndClick = 0;
    public const ushort SndBell = 1;
    public const ushort SndTone = 2;
    public const ushort SndMax = 7;
    public const ushort SndCount = 8;

    /// <summary>
    /// Positions of InputId's fields when it is seen as four ushorts: IdBus 0 is BusType, through
    /// IdVersion 3, which is Version.
    /// </summary>
    public const ushort IdBus = 0;
    public const ushort IdVendor = 1;
    public const ushort IdProduct = 2;
    public const ushort IdVersion = 3;

    /// <summary>
    /// Values of InputId.BusType. Numbers 7 to 15 have no name here, so code that switches on a bus
    /// value needs a default case.
    /// </summary>
    public const ushort BusPci = 1;
    public const ushort BusIsaPnp = 2;
    public const ushort BusUsb = 3;
    public const ushort BusHil = 4;
    public const ushort BusBluetooth = 5;
    public const ushort BusVirtual = 6;
    public const ushort BusIsa = 16;
    public const ushort BusI8042 = 17;
    public const ushort BusXtKbd = 18;
    public const ushort BusRs232 = 19;
    public const ushort BusGameport = 20;
    public const ushort BusParport = 21;
    public const ushort BusAmiga = 22;
    public const ushort BusAdb = 23;
    public const ushort BusI2c = 24;
    public const ushort BusHost = 25;
    public const ushort BusGsc = 26;
    public const ushort BusAtari = 27;
    public const ushort BusSpi = 28;

    /// <summary>
    /// Tool values for multi-touch contacts; MtToolMax 1 is the highest.
    /// </summary>
    public const ushort MtToolFinger = 0;
    public const ushort MtToolPen = 1;
    public const ushort MtToolMax = 1;

    /// <summary>
    /// Status values for EvFfStatus events; FfStatusMax 1 is the highest.
    /// </summary>
    public const ushort FfStatusStopped = 0;
    public const ushort FfStatusPlaying = 1;
    public const ushort FfStatusMax = 1;

    /// <summary>
    /// Force-feedback effect types, written in FfEffectHeader.Type. They are also bit numbers in
    /// the EvFf bitmask, so bit 80 set marks rumble support.
    /// </summary>
    public const ushort FfRumble = 80;
    public const ushort FfPeriodic = 81;
    public const ushort FfConstant = 82;
    public const ushort FfSpring = 83;
    public const ushort FfFriction = 84;
    public const ushort FfDamper = 85;
    public const ushort FfInertia = 86;
    public const ushort FfRamp = 87;
    /// <summary>
    /// These two bound the effect types, so code &gt;= 80 &amp;&amp; code &lt;= 87 tells an effect
    /// type apart from a waveform or a device setting.
    /// </summary>
    public const ushort FfEffectMin = 80;
    public const ushort FfEffectMax = 87;
    /// <summary>
    /// Waveform codes go in FfPeriodicEffect.Waveform, not in the effect Type.
    /// </summary>
    public const ushort FfSquare = 88;
    public const ushort FfTriangle = 89;
    public const ushort FfSine = 90;
    public const ushort FfSawUp = 91;
    public const ushort FfSawDown = 92;
    public const ushort FfCustom = 93;
    public const ushort FfWaveformMin = 88;
    public const ushort FfWaveformMax = 93;
    /// <summary>
    /// FfGain and FfAutocenter lie outside both the effect and waveform ranges, so they are neither
    /// effect types nor waveforms.
    /// </summary>
    public const ushort FfGain = 96;
    public const ushort FfAutocenter = 97;
    public const ushort FfMax = 127;
    /// <summary>
    /// (128 + 7) / 8 = 16 bytes is the EvFf bitmask size for GetBitRequest(EvFf, 16). It covers
    /// effect types, waveforms and the two settings.
    /// </summary>
    public const ushort FfCount = 128;

    /// <summary>
    /// Header plus ramp payload. Sequential layout places every FfEffectWith* payload right after
    /// the header's 16 bytes, so each wrapper is one case of a header followed by one payload; this
    /// one is 16 + 12 = 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffectWithRamp
    {
        public FfEffectHeader Header;
        public FfRampEffect Ramp;
    }

    /// <summary>
    /// One axis of a condition effect: six 2-byte fields, 12 bytes with no padding. The saturations
    /// and Deadband are unsigned, and the coefficients and Center are signed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfConditionEffect
    {
        public ushort RightSaturation;
        public ushort LeftSaturation;
        public short RightCoefficient;
        public short LeftCoefficient;
        public ushort Deadband;
        public short Center;
    }

    /// <summary>
    /// Condition effects carry one FfConditionEffect per axis, in the order First then Second.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffectWithCondition
    {
        public FfEffectHeader Header;
        public FfConditionEffect First;
        public FfConditionEffect Second;
    }

    /// <summary>
    /// Constant-force payload after the header: 16 + 10 = 26 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffectWithConstant
    {
        public FfEffectHeader Header;
        public FfConstantEffect Constant;
    }

    /// <summary>
    /// Rumble payload of two 2-byte magnitudes, 16 + 4 = 20 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffectWithRumble
    {
        public FfEffectHeader Header;
        public FfRumbleEffect Rumble;
    }

    /// <summary>
    /// The only wrapper whose size depends on pointer width, through FfPeriodicEffect.CustomData.
    /// It totals 44 bytes in a 32-bit process and 48 in a 64-bit one, the same as FfEffect.Size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffectWithPeriodic
    {
        public FfEffectHeader Header;
        public FfPeriodicEffect Periodic;
    }

    /// <summary>
    /// One record read from the device. Type is an Ev* value and selects the group Code comes from,
    /// for example Type EvAbs with Code AbsX, with Value as the reading. Its size depends on
    /// NativeStructs.TimeVal, so a buffer of records must be stepped by
    /// Marshal.SizeOf(typeof(InputEvent)), not by a fixed count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InputEvent
    {
        public NativeStructs.TimeVal Time;
        public ushort Type;
        public ushort Code;
        public int Value;
    }

    /// <summary>
    /// Both magnitudes are ushort, so each ranges from 0 to 65535.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfRumbleEffect
    {
        public ushort StrongMagnitude;
        public ushort WeakMagnitude;
    }

    /// <summary>
    /// Four ushorts, 8 bytes, embedded in the constant, periodic and ramp payloads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEnvelope
    {
        public ushort AttackLength;
        public ushort AttackLevel;
        public ushort FadeLength;
        public ushort FadeLevel;
    }

    /// <summary>
    /// The fields through Envelope fill 18 bytes. CustomLength aligns to offset 20 and CustomData
    /// to 24, giving 28 bytes with a 4-byte pointer and 32 with an 8-byte pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfPeriodicEffect
    {
        public ushort Waveform;
        public ushort Period;
        public short Magnitude;
        public short Offset;
        public ushort Phase;
        public FfEnvelope Envelope;
        public uint CustomLength;
        /// <summary>
        /// CustomData is a raw pointer marshaled as its numeric value. Memory it points to must be
        /// unmanaged or pinned and must stay alive while the request runs.
        /// </summary>
        public IntPtr CustomData;
    }

    /// <summary>
    /// The effect fields without a payload or trailing padding. Size is not the marshaled size of
    /// this struct; it is the size of a 16-byte header plus the largest payload defined here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffect
    {
        public ushort Type;
        public short Id;
        public ushort Direction;
        public FfTrigger Trigger;
        public FfReplay Replay;

        public static int Size
        {
            // From the layouts in this class: 16 header bytes plus FfPeriodicEffect's 28 or 32
            // bytes gives 44 on 32-bit and 48 on 64-bit.
            get { return Rewired.Utils.SystemInfo.is64Bit ? 48 : 44; }
        }
    }

    /// <summary>
    /// The payload holds a start level and an end level: 2 + 2 + 8 = 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfRampEffect
    {
        public short StartLevel;
        public short EndLevel;
        public FfEnvelope Envelope;
    }

    /// <summary>
    /// Trigger and Replay are 4 bytes each and sit at header offsets 6 and 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfTrigger
    {
        public ushort Button;
        public ushort Interval;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FfReplay
    {
        public ushort Length;
        public ushort Delay;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FfConstantEffect
    {
        public short Level;
        public FfEnvelope Envelope;
    }

    /// <summary>
    /// Offsets are Type 0, Id 2, Direction 4, Trigger 6, Replay 10 and padding 14, for 16 bytes in
    /// all. Without the padding field the header would be 14 bytes and every payload would start
    /// two bytes early.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FfEffectHeader
    {
        public ushort Type;
        public short Id;
        public ushort Direction;
        public FfTrigger Trigger;
        public FfReplay Replay;
        private ushort padding;
    }

    /// <summary>
    /// Device identity read by GetIdRequest: four 16-bit fields, 8 bytes in all. BusType takes
    /// the Bus* values above.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InputId
    {
        public ushort BusType;
        public ushort Vendor;
        public ushort Product;
        public ushort Version;
    }

    /// <summary>
    /// Entry used by the keycode entry requests: 1 + 1 + 2 + 4 + 32 = 40 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InputKeymapEntry
    {
        /// <summary>
        /// A value for the Flags byte.
        /// </summary>
        public const int ByIndexFlag = 1;
        public byte Flags;
        public byte Length;
        public ushort Index;
        public uint Keycode;
        /// <summary>
        /// Marshaled inline as exactly 32 bytes, so the struct size stays 40 whatever array is
        /// assigned. Assign a 32-byte array before marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ScanCode;
    }

    /// <summary>
    /// Six ints, 24 bytes, used by both GetAbsRequest and SetAbsRequest. Minimum and Maximum give
    /// the range that Value is reported in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InputAbsInfo
    {
        public int Value;
        public int Minimum;
        public int Maximum;
        public int Fuzz;
        public int Flat;
        public int Resolution;
    }

    /// <summary>
    /// Reads a 4-byte value at number 1, which can be compared with EventProtocolVersion.
    /// </summary>
    public static long GetVersionRequest()
    {
        return IoctlNative.EncodeRead(69, 1, 4);
    }

    /// <summary>
    /// Taking the size from Marshal.SizeOf (8 bytes for InputId) keeps the encoded size in step
    /// with the struct.
    /// </summary>
    public static long GetIdRequest()
    {
        return IoctlNative.EncodeRead(69, 2, Marshal.SizeOf(typeof(InputId)));
    }

    /// <summary>
    /// Reads the two ints indexed by RepDelay and RepPeriod.
    /// </summary>
    public static long GetRepeatRequest()
    {
        return IoctlNative.EncodeRead(69, 3, 8);
    }

    /// <summary>
    /// Same number 3 as GetRepeatRequest; the two differ only in direction.
    /// </summary>
    public static long SetRepeatRequest()
    {
        return IoctlNative.EncodeWrite(69, 3, 8);
    }

    /// <summary>
    /// Number 4 serves four requests: two fixed 8-byte forms and two entry forms sized by
    /// InputKeymapEntry at 40 bytes. Only direction and size tell them apart, so the size must
    /// match the buffer the caller passes.
    /// </summary>
    public static long GetKeycodeRequest()
    {
        return IoctlNative.EncodeRead(69, 4, 8);
    }

    /// <summary>
    /// Entry form of the read, sized from InputKeymapEntry.
    /// </summary>
    public static long GetKeycodeEntryRequest()
    {
        return IoctlNative.EncodeRead(69, 4, Marshal.SizeOf(typeof(InputKeymapEntry)));
    }

    /// <summary>
    /// Fixed 8-byte write form at number 4.
    /// </summary>
    public static long SetKeycodeRequest()
    {
        return IoctlNative.EncodeWrite(69, 4, 8);
    }

    /// <summary>
    /// Entry form of the write, sized from InputKeymapEntry.
    /// </summary>
    public static long SetKeycodeEntryRequest()
    {
        return IoctlNative.EncodeWrite(69, 4, Marshal.SizeOf(typeof(InputKeymapEntry)));
    }

    /// <summary>
    /// Numbers 6, 7 and 8 return strings (name, physical path, unique id). length is the caller's
    /// buffer length, and the kernel writes at most that many bytes.
    /// </summary>
    public static long GetNameRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 6, length);
    }

    /// <summary>
    /// Number 7, with the same length rule as GetNameRequest.
    /// </summary>
    public static long GetPhysRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 7, length);
    }

    /// <summary>
    /// Number 8, with the same length rule as GetNameRequest.
    /// </summary>
    public static long GetUniqRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 8, length);
    }

    /// <summary>
    /// Number 9 reads the property bitmask; a length of 4 holds PropCount 32 bits.
    /// </summary>
    public static long GetPropRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 9, length);
    }

    /// <summary>
    /// Number 10 reads multi-touch slot values. The buffer starts with the requested code, and
    /// length must cover that code plus one int per slot.
    /// </summary>
    public static long GetMtSlotsRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 10, length);
    }

    /// <summary>
    /// Numbers 24 to 27 read the current key, LED, sound and switch state bitmasks. For keys,
    /// length should be at least 96 bytes.
    /// </summary>
    public static long GetKeyStateRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 24, length);
    }

    /// <summary>
    /// The LED bitmask needs 2 bytes (16 codes).
    /// </summary>
    public static long GetLedStateRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 25, length);
    }

    /// <summary>
    /// The sound bitmask needs 1 byte (8 codes).
    /// </summary>
    public static long GetSoundStateRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 26, length);
    }

    /// <summary>
    /// The switch bitmask needs 2 bytes (16 codes).
    /// </summary>
    public static long GetSwitchStateRequest(int length)
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 27, length);
    }

    /// <summary>
    /// eventType is an event type, and its bitmask is read at number 32 + eventType. 0 returns the
    /// supported types, and EvAbs gives number 35. Size length from the matching Count, for example
    /// (AbsCount + 7) / 8 = 8 bytes.
    /// </summary>
    public static long GetBitRequest(int eventType, int length)
    {
        // For keys, GetBitRequest(EvKey, 96) uses number 33.
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirRead, 69, 32 + eventType, length);
    }

    /// <summary>
    /// axis is an absolute axis code from 0 to 63, giving numbers 64 to 127. Larger values would
    /// overlap the numbers used by other requests.
    /// </summary>
    public static long GetAbsRequest(int axis)
    {
        // For example, AbsHat0X 16 gives number 80, with a 24-byte size from InputAbsInfo.
        return IoctlNative.EncodeRead(69, 64 + axis, Marshal.SizeOf(typeof(InputAbsInfo)));
    }

    /// <summary>
    /// This encodes the write-direction request at 192 + axis, which sets the range of axis from an
    /// InputAbsInfo.
    /// </summary>
    public static long SetAbsRequest(int axis)
    {
        // AbsX gives 192 and AbsMax 63 gives 255, the top of this block.
        return IoctlNative.EncodeWrite(69, 192 + axis, Marshal.SizeOf(typeof(InputAbsInfo)));
    }

    /// <summary>
    /// Built with EncodeIoctl and IocDirWrite at number 128. The size argument is FfEffect.Size, 44
    /// or 48 depending on the process's pointer width, rather than the size of any one wrapper
    /// struct.
    /// </summary>
    public static long UploadEffectRequest()
    {
        return IoctlNative.EncodeIoctl(IoctlNative.IocDirWrite, 69, 128, FfEffect.Size);
    }

    /// <summary>
    /// Writes a 4-byte value at number 129.
    /// </summary>
    public static long RemoveEffectRequest()
    {
        return IoctlNative.EncodeWrite(69, 129, 4);
    }

    /// <summary>
    /// Reads a 4-byte int at number 132.
    /// </summary>
    public static long GetEffectsRequest()
    {
        return IoctlNative.EncodeRead(69, 132, 4);
    }

    /// <summary>
    /// Number 144, writing a 4-byte value.
    /// </summary>
    public static long GrabRequest()
    {
        return IoctlNative.EncodeWrite(69, 144, 4);
    }

    /// <summary>
    /// Number 145, writing a 4-byte value.
    /// </summary>
    public static long RevokeRequest()
    {
        return IoctlNative.EncodeWrite(69, 145, 4);
    }

    /// <summary>
    /// Number 160 sets the clock that timestamps events in InputEvent.Time.
    /// </summary>
    public static long SetClockIdRequest()
    {
        return IoctlNative.EncodeWrite(69, 160, 4);
    }
}
