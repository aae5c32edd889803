/*
 * Declares managed entry points into CoreFoundation and wraps the few exported constants and
 * number reads that need more than a plain call. The callback-table properties and the run-loop
 * mode each resolve their export on first use and cache it in a static field whose zero value
 * means not yet resolved. The callback tables are used as raw export addresses, while the mode
 * goes through SymbolLoader, which reads the pointer stored at its export. The CFNumberTo helpers
 * hand CFNumberGetValue a fresh unmanaged buffer sized to the requested type, read it back and
 * free it.
 */
using System;
using System.Runtime.InteropServices;

internal static class CoreFoundation
{

	// Enums

	public enum CFNumberType : int
	{
		/// <summary>
		/// The numbers are passed straight to the native calls, so each must equal CoreFoundation's
		/// own constant for that type; CFNumberToInt32 and CFNumberToInt64 rely on IntType and
		/// LongLongType.
		/// </summary>
		SignedInt8 = 1,
		SignedInt16 = 2,
		SignedInt32 = 3,
		SignedInt64 = 4,
		Float32 = 5,
		Float64 = 6,
		CharType = 7,
		ShortType = 8,
		IntType = 9,
		LongType = 10,
		LongLongType = 11,
		FloatType = 12,
		DoubleType = 13,
		IndexType = 14,
		/// <summary>
		/// Shares 14 with IndexType, so both names select the same native type, and turning the
		/// value 14 back into a name may give either one.
		/// </summary>
		IndexAliasType = 14
	}

	/// <summary>
	/// Zero pointer, for arguments such as an allocator where CoreFoundation takes NULL to mean its
	/// default.
	/// </summary>
	public static readonly IntPtr NullPointer = IntPtr.Zero;

	// m_Get CFTypeArrayCallBacks

	private static IntPtr typeArrayCallBacks = IntPtr.Zero;

	/// <summary>
	/// Address of the kCFTypeArrayCallBacks table, for CFArrayCreateMutable, so the array retains
	/// each appended value; the export's address is the table itself, so it is not dereferenced.
	/// </summary>
	public static IntPtr TypeArrayCallBacks
	{
		
		get
		{
			// Zero marks not yet resolved; once set, later reads return the cached address without
			// loading the library again.
			if (typeArrayCallBacks == IntPtr.Zero)
			{
				// Loaded for this assembly, so the runtime's resolving events apply to the path.
				IntPtr cfHandle = NativeLibrary.Load("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", typeof(SymbolLoader).Assembly, null);
				if (cfHandle == IntPtr.Zero) { throw new Exception("Unable to open CoreFoundation"); }
				try { typeArrayCallBacks = NativeLibrary.GetExport(cfHandle, "kCFTypeArrayCallBacks"); }
				finally { NativeLibrary.Free(cfHandle); }
			}
			return typeArrayCallBacks; 
		}
	}

	/// <summary>
	/// Expects a CFNumber; CFNumberGetValue writes into a 4-byte unmanaged buffer, which is read
	/// and then freed.
	/// </summary>
	public static uint CFNumberToUInt32(IntPtr number)
	{
		uint uintValue = default(uint);
		IntPtr buffer = Marshal.AllocHGlobal(4);
		// IntType is the native int number type, so the value is read as a signed 32-bit int and
		// reinterpreted as uint; a negative stored value such as -1 comes back as 4294967295.
		CFNumberGetValue(number, CFNumberType.IntType, buffer);
		uintValue = (uint)Marshal.ReadInt32(buffer);
		Marshal.FreeHGlobal(buffer);
		return uintValue;
	}

	/// <summary>
	/// Same path as CFNumberToUInt32 but keeps the sign, so a stored -1 returns -1; the success
	/// flag from CFNumberGetValue is not checked here either.
	/// </summary>
	public static int CFNumberToInt32(IntPtr number)
	{
		IntPtr buffer = Marshal.AllocHGlobal(4);
		CFNumberGetValue(number, CFNumberType.IntType, buffer);
		int i32Value = Marshal.ReadInt32(buffer);
		Marshal.FreeHGlobal(buffer);
		return i32Value;
	}

	public static long CFNumberToInt64(IntPtr number)
	{
		IntPtr buffer = Marshal.AllocHGlobal(8);
		// LongLongType is the native long long number type, so an 8-byte buffer matches it; the success
		// flag is ignored, so a lossy or failed conversion still returns whatever the buffer
		// holds.
		CFNumberGetValue(number, CFNumberType.LongLongType, buffer);
		long i64Value = Marshal.ReadInt64(buffer);
		Marshal.FreeHGlobal(buffer);
		return i64Value;
	}
	// m_Get CFDictionaryKeyCallBacks

	private static IntPtr typeDictionaryKeyCallBacks = IntPtr.Zero;

	/// <summary>
	/// Address of kCFTypeDictionaryKeyCallBacks, used as the key callbacks of
	/// CFDictionaryCreateMutable so keys are retained, hashed and compared as CoreFoundation
	/// objects.
	/// </summary>
	public static IntPtr TypeDictionaryKeyCallBacks
	{
		get 
		{
			// Resolved once and cached the same way as TypeArrayCallBacks; later reads skip the
			// load.
			if (typeDictionaryKeyCallBacks == IntPtr.Zero)
			{
				IntPtr cfHandle = NativeLibrary.Load("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", typeof(SymbolLoader).Assembly, null);
				try { typeDictionaryKeyCallBacks = NativeLibrary.GetExport(cfHandle, "kCFTypeDictionaryKeyCallBacks"); }
				finally { NativeLibrary.Free(cfHandle); }
			}
			return typeDictionaryKeyCallBacks; 
		}
	}

	// m_Get kCFTypeDictionaryValueCallBacks

	private static IntPtr typeDictionaryValueCallBacks = IntPtr.Zero;

	/// <summary>
	/// Address of kCFTypeDictionaryValueCallBacks, the value-side counterpart, so values stored in
	/// the dictionary are retained by it.
	/// </summary>
	public static IntPtr TypeDictionaryValueCallBacks
	{
		get 
		{
			if (typeDictionaryValueCallBacks == IntPtr.Zero)
			{
				IntPtr cfHandle = NativeLibrary.Load("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", typeof(SymbolLoader).Assembly, null);
				try { typeDictionaryValueCallBacks = NativeLibrary.GetExport(cfHandle, "kCFTypeDictionaryValueCallBacks"); }
				finally { NativeLibrary.Free(cfHandle); }
			}
			return typeDictionaryValueCallBacks; 
		}
	}


	// m_Get kCFRunLoopDefaultMode

	private static IntPtr defaultRunLoopMode = IntPtr.Zero;

	/// <summary>
	/// The default run loop mode, the string the exported constant holds, cached after the first
	/// successful load and passed as the mode to the schedule and unschedule calls.
	/// </summary>
	public static IntPtr DefaultRunLoopMode
	{
		get 
		{
			// Unlike the callback tables, this export holds a pointer to the mode string, so
			// SymbolLoader dereferences it and the cast turns the returned NativeStringHandle into
			// that pointer.
			if (defaultRunLoopMode == IntPtr.Zero)
				defaultRunLoopMode = (IntPtr)SymbolLoader.LoadSymbol("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", "kCFRunLoopDefaultMode");
			return defaultRunLoopMode; 
		}
	}

	// DLL imports

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFGetTypeID"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFGetTypeID(IntPtr cf);

	/// <summary>
	/// Drops one reference from cf; each object obtained from a Create or Copy call, or from
	/// CFRetain, needs exactly one matching release, and CoreFoundation does not accept a null cf
	/// here.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFRelease"), Rewired.CustomObfuscation(rename = false)]
	public static extern void CFRelease(IntPtr cf);

	/// <summary>
	/// Adds a reference and returns cf itself, so a pointer from a Get call can outlive the object
	/// that held it, at the cost of one later CFRelease.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFRetain"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFRetain(IntPtr cf);

	/// <summary>
	/// CFGetTypeID of a value equals this only for a CFNumber, so comparing the two checks a
	/// pointer before it is handed to the CFNumberTo helpers.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFNumberGetTypeID"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFNumberGetTypeID();

	/// <summary>
	/// Reads the value at valuePtr as theType and returns a new CFNumber that the caller owns and
	/// must pass to CFRelease; NullPointer as allocator selects the default allocator.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFNumberCreate"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFNumberCreate(IntPtr allocator, CFNumberType theType, IntPtr valuePtr);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFNumberGetValue"), Rewired.CustomObfuscation(rename = false)]
	public static extern bool CFNumberGetValue(IntPtr number, CFNumberType theType, IntPtr valuePtr);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFNumberGetByteSize"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFNumberGetByteSize(IntPtr number);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFBooleanGetTypeID"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFBooleanGetTypeID();

	/// <summary>
	/// MarshalAs I1 reads the one-byte Boolean that CoreFoundation returns.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFBooleanGetValue"), Rewired.CustomObfuscation(rename = false)]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern bool CFBooleanGetValue(IntPtr boolean);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFRunLoopGetTypeID"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFRunLoopGetTypeID();

	/// <summary>
	/// Returns the calling thread's run loop without handing over a reference, so the caller does
	/// not release it.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFRunLoopGetCurrent"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFRunLoopGetCurrent();

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFRunLoopRemoveSource"), Rewired.CustomObfuscation(rename = false)]
	public static extern void CFRunLoopRemoveSource(IntPtr rl, IntPtr source, IntPtr mode);

	/// <summary>
	/// Capacity 0 lets the dictionary grow without limit; passing TypeDictionaryKeyCallBacks and
	/// TypeDictionaryValueCallBacks makes it retain entries, and the caller owns the result.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionaryCreateMutable"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFDictionaryCreateMutable(IntPtr allocator, CFIndex capacity, IntPtr keyCallBacks, IntPtr valueCallBacks);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionaryGetCount"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFDictionaryGetCount(IntPtr theDict);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionaryContainsKey"), Rewired.CustomObfuscation(rename = false)]
	public static extern bool CFDictionaryContainsKey(IntPtr theDict, IntPtr key);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionaryContainsValue"), Rewired.CustomObfuscation(rename = false)]
	public static extern bool CFDictionaryContainsValue(IntPtr theDict, IntPtr key);

	/// <summary>
	/// Returns the value for key, or zero when the key is absent, without a new reference, so the
	/// result stays valid only while the dictionary keeps it.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionaryGetValue"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFDictionaryGetValue(IntPtr theDict, IntPtr key);

	/// <summary>
	/// Replaces any existing value for the key; with the type callbacks the dictionary retains key
	/// and value, so the caller may release its own references afterwards.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionarySetValue"), Rewired.CustomObfuscation(rename = false)]
	public static extern void CFDictionarySetValue(IntPtr theDict, IntPtr key, IntPtr value);

	/// <summary>
	/// Fills keys and values with one pointer per entry, so the caller sizes both arrays to
	/// CFDictionaryGetCount entries.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFDictionaryGetKeysAndValues"), Rewired.CustomObfuscation(rename = false)]
	public static extern void CFDictionaryGetKeysAndValues(IntPtr theDict, [Out] IntPtr[] keys, [Out] IntPtr[] values);

	/// <summary>
	/// Pass TypeArrayCallBacks as callbacks so appended values are retained; capacity 0 means no
	/// limit, and the caller owns the result.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFArrayCreateMutable"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFArrayCreateMutable(IntPtr allocator, CFIndex capacity, IntPtr callbacks);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFArrayAppendValue"), Rewired.CustomObfuscation(rename = false)]
	public static extern void CFArrayAppendValue(IntPtr theArray, IntPtr value);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFArrayGetCount"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFArrayGetCount(IntPtr theArray);

	/// <summary>
	/// idx must lie from 0 to CFArrayGetCount minus 1; the returned value is not retained for the
	/// caller.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFArrayGetValueAtIndex"), Rewired.CustomObfuscation(rename = false)]
	public static extern IntPtr CFArrayGetValueAtIndex(IntPtr theArray, CFIndex idx);

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFSetGetCount"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFSetGetCount(IntPtr theSet);

	/// <summary>
	/// Compared with CFGetTypeID to check that a pointer is a CFArray before array calls are made
	/// on it.
	/// </summary>
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CallingConvention = CallingConvention.Cdecl, EntryPoint = "CFArrayGetTypeID"), Rewired.CustomObfuscation(rename = false)]
	public static extern CFIndex CFArrayGetTypeID();

}
