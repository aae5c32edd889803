/*
 * Collects fixed numbers and identifiers for native joystick and force feedback calls on macOS:
 * scale values, byte offsets for axis, slider, POV and button fields, result and error codes, and
 * effect type UUIDs. The plain values are compile-time constants. The UUIDs are read-only
 * properties that ask CoreFoundation for a UUID object built from sixteen bytes on every read. The
 * offset helpers extend the fixed offsets arithmetically: axes take six 4-byte slots from 0 to 20,
 * sliders and POVs continue in 4-byte steps from 24 and 32, and buttons take one byte each from
 * 0x30. No state is kept, so members can be used in any order.
 */
using System;
using Rewired.Utils.Platforms.MacOSX.Native;

internal static class NativeConstants {

    #region Public Members

    /// <summary>
    /// Equals uint.MaxValue (4294967295), with all 32 bits set; read as an int the same bits are
    /// -1.
    /// </summary>
    public const uint MaxUnsigned = 0xffffffff;

    public const uint Degrees = 100;

    /// <summary>
    /// NominalMax (10000) is 100 times Degrees, and Seconds (1000000) is 100 times NominalMax.
    /// These are separate constants, so changing one does not adjust the others.
    /// </summary>
    public const uint NominalMax = 10000;

    public const uint Seconds = 1000000;

    public const uint ObjectOffsets = 0x00000002;

    /// <summary>
    /// The six axis offsets advance by 4 bytes each: X 0, Y 4, Z 8, Rx 12, Ry 16, Rz 20. The next
    /// 4-byte slot, 24, is where JoystickOffsetSlider(0) begins, so axes and sliders form one
    /// contiguous run.
    /// </summary>
    public const uint JoystickOffsetX = 0x00000000;

    public const uint JoystickOffsetY = 0x00000004;

    public const uint JoystickOffsetZ = 0x00000008;

    public const uint JoystickOffsetRx = 0x0000000C;

    public const uint JoystickOffsetRy = 0x00000010;

    public const uint JoystickOffsetRz = 0x00000014;

    /// <summary>
    /// JoystickOffsetButtonN always equals JoystickOffsetButton0 + N. That runs from 0x30 to 0x4F,
    /// and JoystickOffsetButton returns the same values.
    /// </summary>
    public const uint JoystickOffsetButton0 = 0x00000030;

    public const uint JoystickOffsetButton1 = 0x00000031;

    public const uint JoystickOffsetButton2 = 0x00000032;

    public const uint JoystickOffsetButton3 = 0x00000033;

    public const uint JoystickOffsetButton4 = 0x00000034;

    public const uint JoystickOffsetButton5 = 0x00000035;

    public const uint JoystickOffsetButton6 = 0x00000036;

    public const uint JoystickOffsetButton7 = 0x00000037;

    public const uint JoystickOffsetButton8 = 0x00000038;

    public const uint JoystickOffsetButton9 = 0x00000039;

    public const uint JoystickOffsetButton10 = 0x0000003a;

    public const uint JoystickOffsetButton11 = 0x0000003b;

    public const uint JoystickOffsetButton12 = 0x0000003c;

    public const uint JoystickOffsetButton13 = 0x0000003d;

    public const uint JoystickOffsetButton14 = 0x0000003e;

    public const uint JoystickOffsetButton15 = 0x0000003f;

    public const uint JoystickOffsetButton16 = 0x00000040;

    public const uint JoystickOffsetButton17 = 0x00000041;

    public const uint JoystickOffsetButton18 = 0x00000042;

    public const uint JoystickOffsetButton19 = 0x00000043;

    public const uint JoystickOffsetButton20 = 0x00000044;

    public const uint JoystickOffsetButton21 = 0x00000045;

    public const uint JoystickOffsetButton22 = 0x00000046;

    public const uint JoystickOffsetButton23 = 0x00000047;

    public const uint JoystickOffsetButton24 = 0x00000048;

    public const uint JoystickOffsetButton25 = 0x00000049;

    public const uint JoystickOffsetButton26 = 0x0000004A;

    public const uint JoystickOffsetButton27 = 0x0000004B;

    public const uint JoystickOffsetButton28 = 0x0000004C;

    public const uint JoystickOffsetButton29 = 0x0000004D;

    public const uint JoystickOffsetButton30 = 0x0000004E;

    public const uint JoystickOffsetButton31 = 0x0000004F;

    /// <summary>
    /// The success codes of the ForceFeedback calls; the error codes follow below.
    /// </summary>
    public const int ResultOk = 0;

    /// <summary>
    /// ResultFalse is still a success code because it is not negative. A test for equality with
    /// ResultOk and a test for a result of zero or more therefore disagree on it.
    /// </summary>
    public const int ResultFalse = 1;

    public const int ResultDownloadSkipped = 3;

    public const int ResultEffectRestarted = 4;

    public const int ResultTruncated = 8;

    /// <summary>
    /// 12 equals ResultTruncated | ResultEffectRestarted (8 | 4), so one code reports both
    /// conditions.
    /// </summary>
    public const int ResultTruncatedAndRestarted = 12;

    /// <summary>
    /// Each error value is above int.MaxValue as written in hex, so unchecked is needed to store
    /// its bit pattern in an int. Every error code is therefore negative, while the success codes
    /// run from 0 to 12, and a sign test separates the two groups.
    /// </summary>
    public const int ErrorDeviceNotRegistered = unchecked((int)0x80040154);

    public const int ErrorInvalidParameter = unchecked((int)0x80000003);

    public const int ErrorNoInterface = unchecked((int)0x80000004);

    public const int ErrorGeneric = unchecked((int)0x80000008);

    public const int ErrorOutOfMemory = unchecked((int)0x80000002);

    public const int ErrorUnsupported = unchecked((int)0x80000001);

    public const int ErrorPending = unchecked((int)0x8000000A);

    /// <summary>
    /// From here on the codes run in small steps within 0x800402xx and 0x800403xx. 0x80040205 and
    /// 0x80040207 have no constant, so a raw result with either value matches none of these names.
    /// </summary>
    public const int ErrorDeviceFull = unchecked((int)0x80040201);

    public const int ErrorMoreData = unchecked((int)0x80040202);

    public const int ErrorNotDownloaded = unchecked((int)0x80040203);

    public const int ErrorHasEffects = unchecked((int)0x80040204);

    public const int ErrorIncompleteEffect = unchecked((int)0x80040206);

    public const int ErrorEffectPlaying = unchecked((int)0x80040208);

    public const int ErrorUnplugged = unchecked((int)0x80040209);

    public const int ErrorInvalidDownloadId = unchecked((int)0x80040300);

    public const int ErrorDevicePaused = unchecked((int)0x80040301);

    public const int ErrorInternal = unchecked((int)0x80040302);

    public const int ErrorEffectTypeMismatch = unchecked((int)0x80040303);

    public const int ErrorUnsupportedAxis = unchecked((int)0x80040304);

    public const int ErrorNotInitialized = unchecked((int)0x80040305);

    public const int ErrorEffectTypeNotSupported = unchecked((int)0x80040306);

    public const int ErrorDeviceReleased = unchecked((int)0x80040307);

    /// <summary>
    /// Each read calls CFUUIDGetConstantUUIDWithBytes again instead of caching the pointer.
    /// IntPtr.Zero passes a null allocator, which CoreFoundation treats as the default allocator.
    /// The sixteen byte arguments are the UUID bytes in order, first byte first.
    /// </summary>
    public static IntPtr ConstantForceEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero,
                                                                0xE5,
                                                                0x59,
                                                                0xC4,
                                                                0x60,
                                                                0xC5,
                                                                0xCD,
                                                                0x11,
                                                                0xD6,
                                                                0x8A,
                                                                0x1C,
                                                                0x00,
                                                                0x03,
                                                                0x93,
                                                                0x53,
                                                                0xBD,
                                                                0x00);
        }
    }

    /// <summary>
    /// The effect type UUID getters differ only in their fourth byte, which rises by one each
    /// time from 0x60 to 0x6B. Keep the other fifteen bytes identical when adding another.
    /// </summary>
    public static IntPtr RampForceEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero,
                                                                0xE5,
                                                                0x59,
                                                                0xC4,
                                                                0x61,
                                                                0xC5,
                                                                0xCD,
                                                                0x11,
                                                                0xD6,
                                                                0x8A,
                                                                0x1C,
                                                                0x00,
                                                                0x03,
                                                                0x93,
                                                                0x53,
                                                                0xBD,
                                                                0x00);
        }
    }

    /// <summary>
    /// From SquareEffectType through CustomForceEffectType the fourth bytes follow declaration
    /// order: Square 0x62, Sine 0x63, Triangle 0x64, SawtoothUp 0x65, SawtoothDown 0x66, Spring
    /// 0x67, Damper 0x68, Inertia 0x69, Friction 0x6A, Custom 0x6B. Each name therefore maps to
    /// exactly one value.
    /// </summary>
    public static IntPtr SquareEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x62,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr SineEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x63,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr TriangleEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x64,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr SawtoothUpEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x65,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr SawtoothDownEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x66,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr SpringEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x67,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr DamperEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x68,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr InertiaEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x69,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr FrictionEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x6A,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    public static IntPtr CustomForceEffectType {
        get {
            return CFUUIDNative.CFUUIDGetConstantUUIDWithBytes(
                IntPtr.Zero,
                0xE5,
                0x59,
                0xC4,
                0x6B,
                0xC5,
                0xCD,
                0x11,
                0xD6,
                0x8A,
                0x1C,
                0x00,
                0x03,
                0x93,
                0x53,
                0xBD,
                0x00);
        }
    }

    /// <summary>
    /// Index 0 gives 24 and index 1 gives 28, the 4-byte slots just after Rz at 20 and before the
    /// first POV offset at 32. The parameter is a uint, so a negative index cannot be passed.
    /// </summary>
    public static uint JoystickOffsetSlider(uint index) {
        return 24u + (index * 4);
    }

    /// <summary>
    /// This works like JoystickOffsetSlider but starts at 32, so index 2 gives 40.
    /// </summary>
    public static uint JoystickOffsetPov(uint index) {
        // Indexes 0 to 3 give 32, 36, 40 and 44, ending just before JoystickOffsetButton0 at 0x30
        // (48). Only the buttons switch from 4-byte to 1-byte steps.
        return 32u + (index * 4);
    }

    /// <summary>
    /// Index 5 gives 0x35, which is JoystickOffsetButton5, and index 31 gives 0x4F. Higher indexes
    /// continue past JoystickOffsetButton31 without any check.
    /// </summary>
    public static uint JoystickOffsetButton(uint index) {
        // The result is Button0 plus the index, so button numbering starts at zero:
        // JoystickOffsetButton(0) is exactly 0x30, not 0x31.
        return JoystickOffsetButton0 + index;
    }

    #endregion Public Members

}
