/*
 * Converts values read from CoreFoundation dictionaries, numbers, booleans, strings and arrays
 * into managed types, all addressed by native handles. The Add methods check that a key exists,
 * then call the matching Get method with throwing on and store the result in a managed dictionary
 * under a caller-chosen name, or store a zero-like default when asked. The Get methods look the
 * key up and throw on a missing value unless told not to. The To methods check the runtime type id
 * first and return a default instead of converting a null or wrong-typed object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

static class CoreFoundationInterop {
	/// <summary>
	/// Every Add method throws ArgumentNullException for a null or zero argument or an empty name,
	/// and values.Add throws if the name is already present, so each name can be filled only once
	/// per managed dictionary.
	/// </summary>
	public static void AddUInt32(Dictionary<string, object> values, IntPtr dictionary, string name, CfStringRef key, bool addDefaultIfMissing = false) {
		if (values == null || string.IsNullOrEmpty(name) || dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		if (CoreFoundation.CFDictionaryContainsKey(dictionary, (IntPtr)key)) {
			// The key was just found, so the Get call runs with throwing on and any missing value
			// surfaces as an exception rather than a default.
			values.Add(name, GetUInt32(dictionary, key, true));
			return;
		}
		// An absent key adds nothing unless addDefaultIfMissing is set, so callers can tell a
		// missing key from a stored zero only when the flag is false.
		if (addDefaultIfMissing) values.Add(name, 0u);
	}

	public static void AddInt64(Dictionary<string, object> values, IntPtr dictionary, string name, CfStringRef key, bool addDefaultIfMissing = false) {
		if (values == null || string.IsNullOrEmpty(name) || dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		if (CoreFoundation.CFDictionaryContainsKey(dictionary, (IntPtr)key)) {
			values.Add(name, GetInt64(dictionary, key, true));
			return;
		}
		if (addDefaultIfMissing) values.Add(name, 0L);
	}

	public static void AddBoolean(Dictionary<string, object> values, IntPtr dictionary, string name, CfStringRef key, bool addDefaultIfMissing = false) {
		if (values == null || string.IsNullOrEmpty(name) || dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		if (CoreFoundation.CFDictionaryContainsKey(dictionary, (IntPtr)key)) {
			values.Add(name, GetBoolean(dictionary, key, true));
			return;
		}
		if (addDefaultIfMissing) values.Add(name, false);
	}

	public static void AddIntPtr(Dictionary<string, object> values, IntPtr dictionary, string name, CfStringRef key, bool addDefaultIfMissing = false) {
		if (values == null || string.IsNullOrEmpty(name) || dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		if (CoreFoundation.CFDictionaryContainsKey(dictionary, (IntPtr)key)) {
			values.Add(name, GetIntPtr(dictionary, key, true));
			return;
		}
		if (addDefaultIfMissing) values.Add(name, IntPtr.Zero);
	}

	public static void AddString(Dictionary<string, object> values, IntPtr dictionary, string name, CfStringRef key, bool addDefaultIfMissing = false) {
		if (values == null || string.IsNullOrEmpty(name) || dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		if (CoreFoundation.CFDictionaryContainsKey(dictionary, (IntPtr)key)) {
			values.Add(name, GetString(dictionary, key, true));
			return;
		}
		if (addDefaultIfMissing) values.Add(name, string.Empty);
	}

	public static uint GetUInt32(IntPtr dictionary, CfStringRef key, bool throwIfNotFound = true) {
		if (dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		IntPtr value = CoreFoundation.CFDictionaryGetValue(dictionary, (IntPtr)key);
		// With throwIfNotFound false, a missing key goes on with a zero handle into the conversion
		// below, unlike GetBoolean, which returns false early.
		if (value == IntPtr.Zero && throwIfNotFound)
			throw new Exception("Dictionary key \"" + key.Value + "\" not found!");
		return CoreFoundation.CFNumberToUInt32(value);
	}

	public static long GetInt64(IntPtr dictionary, CfStringRef key, bool throwIfNotFound = true) {
		if (dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		IntPtr value = CoreFoundation.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if (value == IntPtr.Zero && throwIfNotFound)
			throw new Exception("Dictionary key \"" + key.Value + "\" not found!");
		// The byte size picks the reader: a 32-bit CFNumber reports 4 and is read as Int32, then
		// widened to long, while 8 is read directly; any other size, such as 2, throws.
		long size = (long)CoreFoundation.CFNumberGetByteSize(value);
		if (size == 8L) return CoreFoundation.CFNumberToInt64(value);
		if (size == 4L) return CoreFoundation.CFNumberToInt32(value);
		throw new Exception("Unexpected number of bytes in CFNumber: " + size);
	}

	public static bool GetBoolean(IntPtr dictionary, CfStringRef key, bool throwIfNotFound = true) {
		if (dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		IntPtr value = CoreFoundation.CFDictionaryGetValue(dictionary, (IntPtr)key);
		// A missing key here yields false when throwing is off, so the boolean read never receives
		// a zero handle.
		if (value == IntPtr.Zero) {
			if (throwIfNotFound)
				throw new Exception("Dictionary key \"" + key.Value + "\" not found!");
			return false;
		}
		// No type check is made here, unlike BooleanToBool.
		return CoreFoundation.CFBooleanGetValue(value);
	}

	public static string GetString(IntPtr dictionary, CfStringRef key, bool throwIfNotFound = true) {
		if (dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		IntPtr value = CoreFoundation.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if (value == IntPtr.Zero && throwIfNotFound)
			throw new Exception("Dictionary key \"" + key.Value + "\" not found!");
		// With throwIfNotFound false, a missing key hands a zero handle to the string conversion.
		return CfStringRef.ToManagedString(value);
	}

	public static IntPtr GetIntPtr(IntPtr dictionary, CfStringRef key, bool throwIfNotFound = true) {
		if (dictionary == IntPtr.Zero || key == null || (IntPtr)key == IntPtr.Zero)
			throw new ArgumentNullException();
		IntPtr value = CoreFoundation.CFDictionaryGetValue(dictionary, (IntPtr)key);
		if (value == IntPtr.Zero && throwIfNotFound)
			throw new Exception("Dictionary key \"" + key.Value + "\" not found!");
		// The raw handle is returned without a type check, so the caller decides what kind of
		// object it is.
		return value;
	}

	public static uint NumberToUInt32(IntPtr number) {
		// A null handle or a non-number both return 0, so a stored zero and a wrong type cannot be
		// told apart.
		if (number == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(number) != (int)CoreFoundation.CFNumberGetTypeID())
			return 0u;
		return CoreFoundation.CFNumberToUInt32(number);
	}

	public static long NumberToInt64(IntPtr number) {
		if (number == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(number) != (int)CoreFoundation.CFNumberGetTypeID())
			return 0L;
		return CoreFoundation.CFNumberToInt64(number);
	}

	public static bool BooleanToBool(IntPtr boolean) {
		if (boolean == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(boolean) != (int)CoreFoundation.CFBooleanGetTypeID())
			return false;
		return CoreFoundation.CFBooleanGetValue(boolean);
	}

	public static string StringRefToString(IntPtr stringRef) {
		// The string type id comes from CfStringRef rather than CoreFoundation, unlike the number
		// and boolean checks above.
		if (stringRef == IntPtr.Zero || (int)CoreFoundation.CFGetTypeID(stringRef) != CfStringRef.GetTypeID())
			return string.Empty;
		return CfStringRef.ToManagedString(stringRef);
	}

	public static IntPtr[] ArrayToIntPtrArray(IntPtr array) {
		// A zero handle returns null, not an empty array, so callers must check for null before
		// using the result.
		if (array == IntPtr.Zero) return null;
		// The array is sized from the element count, so a count of 3 reads indices 0, 1 and 2.
		var result = new IntPtr[(int)CoreFoundation.CFArrayGetCount(array)];
		for (int i = 0; i < result.Length; ++i) {
			// Elements are stored as raw handles with no type check.
			result[i] = CoreFoundation.CFArrayGetValueAtIndex(array, (CFIndex)i);
		}
		return result;
	}
}
