/*
 * Routes every libudev call to whichever of three bindings, LibudevSo, LibudevSo1 or LibudevSo0,
 * could create a context when the class was first used. The static constructor tries the bindings
 * in a fixed order and stores the first one that works in activeBackend. That field is read-only
 * afterward, so every wrapper switches on the same value for the rest of the process. Each
 * switch-based wrapper passes its arguments unchanged to one member of the chosen binding, and
 * LibudevSo0 exposes those members under its own names. When no binding loads, activeBackend stays
 * Unset and the wrappers return fixed fallbacks without calling native code. FindDeviceBySubsystem
 * is the one member with logic of its own: it walks up a device's parents through ParentDevice,
 * DeviceSubsystem and DeviceType.
 */
using System;
using System.Runtime.InteropServices;

internal static class UdevBackendRouter {
    /// <summary>
    /// Unset is both the first member and the value the static constructor assigns before probing,
    /// so it is what activeBackend holds when every probe fails; the other three members each name
    /// a binding the wrappers can dispatch to.
    /// </summary>
    private enum BackendKind {
        Unset,
        LibudevSo,
        LibudevSo0,
        LibudevSo1
    }

    /// <summary>
    /// A public const is copied into any code that uses it when that code is compiled, so changing
    /// this value only reaches callers once they are rebuilt.
    /// </summary>
    public const CharSet DefaultCharSet = CharSet.Unicode;

    /// <summary>
    /// Only the static constructor writes this field, as readonly requires, so every wrapper call
    /// after initialization sees the same binding; the field stays Unset when no probe succeeds.
    /// </summary>
    private static readonly BackendKind activeBackend;

    /// <summary>
    /// Probes the candidate bindings once, when the class is first touched. The first binding whose
    /// CreateContext call does not throw is picked, and every wrapper below dispatches on that
    /// choice for the rest of the process. The probe order is LibudevSo, then LibudevSo1, then
    /// LibudevSo0. Changing that order changes which binding wins on a system where more than one
    /// loads.
    /// </summary>
    static UdevBackendRouter() {
      // Assigned before any probe so that, if all three probes throw, the field ends as Unset and
      // the wrappers fall back instead of dispatching.
      activeBackend = BackendKind.Unset;
      try {
        // Any exception from this call is caught by the bare catch below, treated as this binding
        // being unusable, and moves on to the next probe; a zero return does not throw, so it
        // still selects this binding.
        IntPtr context = LibudevSo.CreateContext();
        // The probe context is released at once so probing leaves no native context held; a zero
        // handle is never passed to ReleaseContext.
        if (context != IntPtr.Zero) {
          LibudevSo.ReleaseContext(context);
        }
        // Reached only when CreateContext returned without throwing; the return skips the later
        // probes, so an earlier binding always wins over a later one.
        activeBackend = BackendKind.LibudevSo;
        return;
      } catch { }
      try {
        // Same pattern as the first probe: an exception here, and only an exception, moves on to
        // LibudevSo0.
        IntPtr context = LibudevSo1.CreateContext();
        if (context != IntPtr.Zero) {
            LibudevSo1.ReleaseContext(context);
        }
        activeBackend = BackendKind.LibudevSo1;
        return;
      } catch { }
      try {
        IntPtr context = LibudevSo0.CreateContext();
        if (context != IntPtr.Zero) {
          LibudevSo0.ReleaseContext(context);
        }
        activeBackend = BackendKind.LibudevSo0;
        return;
      } catch { }
      // This only logs. Nothing is thrown, so the class still initializes and callers learn the
      // library is missing only from the fallback values the wrappers return.
      Rewired.Logger.Log("Libudev was not found! This is a required dependency.");
    }

    public static IntPtr RetainContext(IntPtr handle) {
      // Every wrapper below has this shape: one switch case per binding and a fallback after the
      // switch that runs only while activeBackend is Unset.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.RetainContext(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.RetainContext(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.RetainContext(handle);
      }
      // Zero is returned when no binding loaded, and handle is not touched in that case.
      return IntPtr.Zero;
    }

    /// <summary>
    /// Hands handle to ReleaseContext of the active binding. Pair it with a context obtained from
    /// CreateContext or RetainContext.
    /// </summary>
    public static void ReleaseContext(IntPtr handle) {
      // With no binding no case matches and the call does nothing, so the context passed in is
      // neither released nor reported.
      switch (activeBackend) {
        case BackendKind.LibudevSo:
          LibudevSo.ReleaseContext(handle);
          break;
        case BackendKind.LibudevSo0:
          LibudevSo0.ReleaseContext(handle);
          break;
        case BackendKind.LibudevSo1:
          LibudevSo1.ReleaseContext(handle);
          break;
      }
    }

    /// <summary>
    /// Zero comes back both when no binding loaded and, as the probe's zero check allows, from the
    /// binding itself, so test the result before using it.
    /// </summary>
    public static IntPtr CreateContext() {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.CreateContext();
        case BackendKind.LibudevSo0: return LibudevSo0.CreateContext();
        case BackendKind.LibudevSo1: return LibudevSo1.CreateContext();
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 names this GetLogPriority while the other two use ContextLogPriority; -1 is the
    /// fallback when no binding loaded.
    /// </summary>
    public static int ContextLogPriority(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ContextLogPriority(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetLogPriority(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ContextLogPriority(handle);
      }
      return -1;
    }

    /// <summary>
    /// When no binding loaded the priority change is dropped without any error or log.
    /// </summary>
    public static void SetContextLogPriority(IntPtr handle, int priority) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: LibudevSo.SetContextLogPriority(handle, priority); break;
        case BackendKind.LibudevSo0: LibudevSo0.SetLogPriority(handle, priority); break;
        case BackendKind.LibudevSo1: LibudevSo1.SetContextLogPriority(handle, priority); break;
      }
    }

    /// <summary>
    /// The fallback is default(NativeUtf8String); what that converts to is decided by
    /// NativeUtf8String, not by this router.
    /// </summary>
    public static NativeUtf8String ReadSysPath(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ReadSysPath(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSysPath(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ReadSysPath(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String ReadDevPath(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ReadDevPath(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDevPath(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ReadDevPath(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String ReadRunPath(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ReadRunPath(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetRunPath(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ReadRunPath(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Reads back the opaque pointer that WriteUserData stored on handle through the binding; the
    /// router never dereferences it, and it returns zero when no binding loaded.
    /// </summary>
    public static IntPtr ReadUserData(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ReadUserData(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetUserData(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ReadUserData(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// The pointer is handed to the binding as is; without a binding nothing is stored, so a later
    /// ReadUserData returns zero.
    /// </summary>
    public static void WriteUserData(IntPtr handle, IntPtr userdata) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: LibudevSo.WriteUserData(handle, userdata); break;
        case BackendKind.LibudevSo0: LibudevSo0.SetUserData(handle, userdata); break;
        case BackendKind.LibudevSo1: LibudevSo1.WriteUserData(handle, userdata); break;
      }
    }

    /// <summary>
    /// Retains an enumerator handle through the active binding. Release it with ReleaseEnumerator.
    /// </summary>
    public static IntPtr RetainEnumerator(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.RetainEnumerator(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.RetainEnumerator(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.RetainEnumerator(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Releases an enumerator handle that was obtained from CreateEnumerator or RetainEnumerator.
    /// </summary>
    public static void ReleaseEnumerator(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: LibudevSo.ReleaseEnumerator(handle); break;
        case BackendKind.LibudevSo0: LibudevSo0.ReleaseEnumerator(handle); break;
        case BackendKind.LibudevSo1: LibudevSo1.ReleaseEnumerator(handle); break;
      }
    }

    /// <summary>
    /// LibudevSo0 exposes this as GetEnumeratorContext; zero is the fallback without a binding.
    /// </summary>
    public static IntPtr EnumeratorContext(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.EnumeratorContext(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetEnumeratorContext(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.EnumeratorContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Returns zero when no binding loaded, so test the result before adding matches to it or
    /// releasing it.
    /// </summary>
    public static IntPtr CreateEnumerator(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.CreateEnumerator(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateEnumerator(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.CreateEnumerator(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this AddMatchSubsystem. The -1 fallback is negative, so code that treats
    /// negative results as errors sees a missing library as a failed call.
    /// </summary>
    public static int AddSubsystemMatch(IntPtr handle, string subsystem) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddSubsystemMatch(handle, subsystem);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchSubsystem(handle, subsystem);
        case BackendKind.LibudevSo1: return LibudevSo1.AddSubsystemMatch(handle, subsystem);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddNoMatchSubsystem; subsystem is forwarded unchecked, including null.
    /// </summary>
    public static int AddSubsystemExclusion(IntPtr handle, string subsystem) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddSubsystemExclusion(handle, subsystem);
        case BackendKind.LibudevSo0: return LibudevSo0.AddNoMatchSubsystem(handle, subsystem);
        case BackendKind.LibudevSo1: return LibudevSo1.AddSubsystemExclusion(handle, subsystem);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddMatchSysattr; name and value go to the binding unchanged and the
    /// router checks neither.
    /// </summary>
    public static int AddAttributeMatch(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddAttributeMatch(handle, name, value);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchSysattr(handle, name, value);
        case BackendKind.LibudevSo1: return LibudevSo1.AddAttributeMatch(handle, name, value);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddNoMatchSysattr; -1 is the fallback without a binding.
    /// </summary>
    public static int AddAttributeExclusion(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddAttributeExclusion(handle, name, value);
        case BackendKind.LibudevSo0: return LibudevSo0.AddNoMatchSysattr(handle, name, value);
        case BackendKind.LibudevSo1: return LibudevSo1.AddAttributeExclusion(handle, name, value);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddMatchProperty; there is no matching exclusion wrapper for
    /// properties in this router.
    /// </summary>
    public static int AddPropertyMatch(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddPropertyMatch(handle, name, value);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchProperty(handle, name, value);
        case BackendKind.LibudevSo1: return LibudevSo1.AddPropertyMatch(handle, name, value);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddMatchTag.
    /// </summary>
    public static int AddTagMatch(IntPtr handle, string tag) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddTagMatch(handle, tag);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchTag(handle, tag);
        case BackendKind.LibudevSo1: return LibudevSo1.AddTagMatch(handle, tag);
      }
      return -1;
    }

    /// <summary>
    /// Restricts the enumerator to children of parent.
    /// </summary>
    public static int AddParentMatch(IntPtr handle, IntPtr parent) {
      // LibudevSo0 calls this AddMatchParent; parent is an IntPtr handle passed through unchanged.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddParentMatch(handle, parent);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchParent(handle, parent);
        case BackendKind.LibudevSo1: return LibudevSo1.AddParentMatch(handle, parent);
      }
      return -1;
    }

    /// <summary>
    /// The same member name is used in all three bindings; -1 without a binding.
    /// </summary>
    public static int AddMatchIsInitialized(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddMatchIsInitialized(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchIsInitialized(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.AddMatchIsInitialized(handle);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddMatchSysname.
    /// </summary>
    public static int AddSysnameMatch(IntPtr handle, string sysname) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddSysnameMatch(handle, sysname);
        case BackendKind.LibudevSo0: return LibudevSo0.AddMatchSysname(handle, sysname);
        case BackendKind.LibudevSo1: return LibudevSo1.AddSysnameMatch(handle, sysname);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddSyspath rather than a Match-named member, but the arguments are
    /// forwarded the same way.
    /// </summary>
    public static int AddSyspathMatch(IntPtr handle, string syspath) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddSyspathMatch(handle, syspath);
        case BackendKind.LibudevSo0: return LibudevSo0.AddSyspath(handle, syspath);
        case BackendKind.LibudevSo1: return LibudevSo1.AddSyspathMatch(handle, syspath);
      }
      return -1;
    }

    /// <summary>
    /// With no binding this returns -1 without scanning, so a following EnumerateListEntry also
    /// gets zero.
    /// </summary>
    public static int ScanDevices(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ScanDevices(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.ScanDevices(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ScanDevices(handle);
      }
      return -1;
    }

    /// <summary>
    /// Same name in all three bindings; -1 when none loaded.
    /// </summary>
    public static int ScanSubsystems(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ScanSubsystems(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.ScanSubsystems(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ScanSubsystems(handle);
      }
      return -1;
    }

    /// <summary>
    /// Returns the first entry of the enumerator's result list. Step through it with
    /// NextListEntry.
    /// </summary>
    public static IntPtr EnumerateListEntry(IntPtr handle) {
      // LibudevSo0 calls this GetEnumeratedEntries; zero is the fallback, which a loop that stops
      // on zero treats as an empty list.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.EnumerateListEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetEnumeratedEntries(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.EnumerateListEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Retains a device handle. Each retain needs a matching ReleaseDevice call.
    /// </summary>
    public static IntPtr RetainDevice(IntPtr handle) {
      // Zero is returned without a binding, and then no reference was taken, so the matching
      // ReleaseDevice is not needed.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.RetainDevice(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.RetainDevice(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.RetainDevice(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Does nothing when no binding loaded.
    /// </summary>
    public static void ReleaseDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: LibudevSo.ReleaseDevice(handle); break;
        case BackendKind.LibudevSo0: LibudevSo0.ReleaseDevice(handle); break;
        case BackendKind.LibudevSo1: LibudevSo1.ReleaseDevice(handle); break;
      }
    }

    /// <summary>
    /// LibudevSo0 calls this GetDeviceContext.
    /// </summary>
    public static IntPtr DeviceContext(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceContext(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDeviceContext(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this CreateDeviceFromSyspath; the path string is forwarded unchecked.
    /// </summary>
    public static IntPtr DeviceFromSyspath(IntPtr handle, string syspath) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceFromSyspath(handle, syspath);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateDeviceFromSyspath(handle, syspath);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceFromSyspath(handle, syspath);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// type is a C# char and devnum an IntPtr, so the device number is as wide as a pointer in the
    /// running process; both go to the binding unchanged.
    /// </summary>
    public static IntPtr DeviceFromDevnum(IntPtr handle, char type, IntPtr devnum) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceFromDevnum(handle, type, devnum);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateDeviceFromDevnum(handle, type, devnum);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceFromDevnum(handle, type, devnum);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this CreateDeviceFromSubsystemSysname; zero without a binding.
    /// </summary>
    public static IntPtr DeviceFromSubsystemSysname(IntPtr handle, string subsystem, string sysname) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceFromSubsystemSysname(handle, subsystem, sysname);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateDeviceFromSubsystemSysname(handle, subsystem, sysname);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceFromSubsystemSysname(handle, subsystem, sysname);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this CreateDeviceFromEnvironment.
    /// </summary>
    public static IntPtr DeviceFromEnvironment(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceFromEnvironment(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateDeviceFromEnvironment(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceFromEnvironment(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// FindParentWithSubsystem calls this once per level; with no binding it returns zero, which
    /// ends that walk before any device is inspected.
    /// </summary>
    public static IntPtr ParentDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ParentDevice(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetParentDevice(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ParentDevice(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Public entry point for the parent search; it adds nothing, so every rule of
    /// FindParentWithSubsystem applies unchanged.
    /// </summary>
    public static IntPtr FindDeviceBySubsystem(IntPtr handle, string subsystem, string devtype) {
      return FindParentWithSubsystem(handle, subsystem, devtype);
    }

    /// <summary>
    /// Only ancestors are tested, never handle itself, because ParentDevice runs before the first
    /// comparison. Example: for the chain start, B (subsystem hid), C (usb, devtype usb_interface),
    /// D (usb, devtype usb_device), asking for USB with devtype usb_device skips B on subsystem,
    /// skips C on devtype and returns D; with no devtype it returns C.
    /// </summary>
    private static IntPtr FindParentWithSubsystem(IntPtr handle, string subsystem, string devtype) {
        // A zero start handle returns zero before the subsystem check, so a blank subsystem with a
        // zero handle does not throw.
        if (handle == IntPtr.Zero) {
          return IntPtr.Zero;
        }
        // A null or empty subsystem throws here, because the loop only accepts devices with a
        // non-empty subsystem, so an empty target could never match.
        if (string.IsNullOrEmpty(subsystem)) {
            throw new System.ArgumentNullException("subsystem cannot be blank.");
        }
        // The outer catch handles exceptions raised by ParentDevice itself and ends the walk with
        // zero; exceptions while inspecting one device are caught inside the loop instead.
        try {
            // Walk up the parent chain until a device with the requested subsystem is found
            IntPtr current = handle;
            // The assignment in the condition moves current up one level each pass. The loop stops
            // when ParentDevice returns zero, at the top of the chain or when no binding loaded.
            while ((current = ParentDevice(current)) != IntPtr.Zero) {
                try {
                    // Uses NativeUtf8String's explicit conversion to string. If that conversion or
                    // the native call throws, the inner catch swallows it and the walk goes on
                    // with the next parent.
                    string actualSubsystem = (string)DeviceSubsystem(current);

                    // Check the subsystem value
                    if (!string.IsNullOrEmpty(actualSubsystem)) {
                        // Matching is ordinal and ignores case.
                        if (!subsystem.Equals(actualSubsystem, System.StringComparison.OrdinalIgnoreCase)) {
                            // continue re-runs the loop condition, so the next device checked is
                            // always the parent of this one.
                            continue;
                        }
                    } else {
                        // A device whose subsystem reads as null or empty is skipped.
                        continue;
                    }

                    // Do we have a device type to refine by
                    if (!string.IsNullOrEmpty(devtype)) {
                        // Check the device type value
                        string actualDevtype = (string)DeviceType(current);
                        // If devtype is given and differs, control falls out of this if and the
                        // loop moves to the next parent instead of stopping at the first subsystem
                        // match.
                        if (devtype.Equals(actualDevtype, System.StringComparison.OrdinalIgnoreCase)) {
                            // The handle comes straight from ParentDevice; the search takes no
                            // extra reference with RetainDevice.
                            return current;
                        }
                    } else {
                        // No device type to refine by, work is done
                        return current;
                    }

                } catch {
                }
            }
        } catch {
        }

        // Reached when the chain runs out without a match, or after ParentDevice threw.
        return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 routes this to GetDevPathString, which is not the GetDevPath that ReadDevPath
    /// uses.
    /// </summary>
    public static NativeUtf8String DevicePath(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DevicePath(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDevPathString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DevicePath(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// FindParentWithSubsystem reads this for each ancestor and compares it ordinally, ignoring
    /// case; LibudevSo0 calls it GetSubsystemString.
    /// </summary>
    public static NativeUtf8String DeviceSubsystem(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSubsystem(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSubsystemString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSubsystem(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// FindParentWithSubsystem reads this only when a devtype filter was given; LibudevSo0 calls it
    /// GetDevTypeString.
    /// </summary>
    public static NativeUtf8String DeviceType(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceType(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDevTypeString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceType(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetSyspathString, which is separate from the GetSysPath that
    /// ReadSysPath uses.
    /// </summary>
    public static NativeUtf8String DeviceSysPath(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSysPath(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSyspathString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSysPath(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetSysnameString.
    /// </summary>
    public static NativeUtf8String DeviceSysName(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSysName(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSysnameString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSysName(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetSysnumString; the result is a string type, not a number.
    /// </summary>
    public static NativeUtf8String DeviceSysNum(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSysNum(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSysnumString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSysNum(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetDevnodeString.
    /// </summary>
    public static NativeUtf8String DeviceNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceNode(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDevnodeString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceNode(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// The -1 fallback is nonzero, so a caller that only tests for zero would read a missing
    /// library as a yes; compare against the exact value when that matters.
    /// </summary>
    public static int IsDeviceInitialized(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.IsDeviceInitialized(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.IsDeviceInitialized(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.IsDeviceInitialized(handle);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this GetDevlinksEntry; zero is the fallback.
    /// </summary>
    public static IntPtr DeviceLinksEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceLinksEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDevlinksEntry(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceLinksEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this GetPropertiesEntry.
    /// </summary>
    public static IntPtr DevicePropertiesEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DevicePropertiesEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetPropertiesEntry(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DevicePropertiesEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this GetTagsEntry.
    /// </summary>
    public static IntPtr DeviceTagsEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceTagsEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetTagsEntry(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceTagsEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// key is forwarded unchecked; LibudevSo0 calls this GetPropertyValue.
    /// </summary>
    public static NativeUtf8String DevicePropertyValue(IntPtr handle, string key) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DevicePropertyValue(handle, key);
        case BackendKind.LibudevSo0: return LibudevSo0.GetPropertyValue(handle, key);
        case BackendKind.LibudevSo1: return LibudevSo1.DevicePropertyValue(handle, key);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetDriverString.
    /// </summary>
    public static NativeUtf8String DeviceDriver(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceDriver(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDriverString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceDriver(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Returned as an IntPtr, the same type as DeviceFromDevnum's devnum, so the value can be
    /// passed back there unchanged.
    /// </summary>
    public static IntPtr DeviceNumber(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceNumber(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetDevnum(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceNumber(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this GetActionString.
    /// </summary>
    public static NativeUtf8String DeviceAction(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceAction(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetActionString(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceAction(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetSysattrValue; key is forwarded unchecked.
    /// </summary>
    public static NativeUtf8String DeviceSysattrValue(IntPtr handle, string key) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSysattrValue(handle, key);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSysattrValue(handle, key);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSysattrValue(handle, key);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetSysattrEntry.
    /// </summary>
    public static IntPtr DeviceSysattrEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSysattrEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSysattrEntry(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSysattrEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Carried as an IntPtr, the type IsSeqnumFinished takes, so it can be passed there unchanged.
    /// </summary>
    public static IntPtr DeviceSequenceNumber(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceSequenceNumber(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetSeqnum(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceSequenceNumber(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// The value travels in an IntPtr, so its width follows the pointer size of the running
    /// process; zero is the fallback without a binding.
    /// </summary>
    public static IntPtr DeviceUsecSinceInitialized(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceUsecSinceInitialized(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetUsecSinceInitialized(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceUsecSinceInitialized(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// As with IsDeviceInitialized, the -1 fallback is nonzero, so a test for nonzero alone cannot
    /// tell a tagged device from a missing library.
    /// </summary>
    public static int DeviceHasTag(IntPtr handle, string tag) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.DeviceHasTag(handle, tag);
        case BackendKind.LibudevSo0: return LibudevSo0.HasTag(handle, tag);
        case BackendKind.LibudevSo1: return LibudevSo1.DeviceHasTag(handle, tag);
      }
      return -1;
    }

    /// <summary>
    /// A walk that stops on zero also stops at once when no binding loaded, because zero is the
    /// fallback.
    /// </summary>
    public static IntPtr NextListEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.NextListEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetNextListEntry(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.NextListEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// name is forwarded unchecked; LibudevSo0 calls this GetListEntryByName.
    /// </summary>
    public static IntPtr ListEntryByName(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ListEntryByName(handle, name);
        case BackendKind.LibudevSo0: return LibudevSo0.GetListEntryByName(handle, name);
        case BackendKind.LibudevSo1: return LibudevSo1.ListEntryByName(handle, name);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this GetEntryName.
    /// </summary>
    public static NativeUtf8String ListEntryName(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ListEntryName(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetEntryName(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ListEntryName(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// LibudevSo0 calls this GetEntryValue.
    /// </summary>
    public static NativeUtf8String ListEntryValue(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ListEntryValue(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetEntryValue(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ListEntryValue(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Zero is returned without a binding, and then no matching ReleaseMonitor is due.
    /// </summary>
    public static IntPtr RetainMonitor(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.RetainMonitor(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.RetainMonitor(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.RetainMonitor(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Does nothing when no binding loaded.
    /// </summary>
    public static void ReleaseMonitor(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: LibudevSo.ReleaseMonitor(handle); break;
        case BackendKind.LibudevSo0: LibudevSo0.ReleaseMonitor(handle); break;
        case BackendKind.LibudevSo1: LibudevSo1.ReleaseMonitor(handle); break;
      }
    }

    /// <summary>
    /// LibudevSo0 calls this GetMonitorContext.
    /// </summary>
    public static IntPtr MonitorContext(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.MonitorContext(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetMonitorContext(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.MonitorContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// name is forwarded unchanged; LibudevSo0 calls this CreateMonitorFromNetlink.
    /// </summary>
    public static IntPtr CreateNetlinkMonitor(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.CreateNetlinkMonitor(handle, name);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateMonitorFromNetlink(handle, name);
        case BackendKind.LibudevSo1: return LibudevSo1.CreateNetlinkMonitor(handle, name);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// socketPath is forwarded unchanged; LibudevSo0 calls this CreateMonitorFromSocket.
    /// </summary>
    public static IntPtr CreateSocketMonitor(IntPtr handle, string socketPath) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.CreateSocketMonitor(handle, socketPath);
        case BackendKind.LibudevSo0: return LibudevSo0.CreateMonitorFromSocket(handle, socketPath);
        case BackendKind.LibudevSo1: return LibudevSo1.CreateSocketMonitor(handle, socketPath);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this EnableReceiving; -1 without a binding.
    /// </summary>
    public static int EnableMonitorReceiving(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.EnableMonitorReceiving(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.EnableReceiving(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.EnableMonitorReceiving(handle);
      }
      return -1;
    }

    /// <summary>
    /// size is forwarded as given; the router does not check its range. LibudevSo0 calls this
    /// SetReceiveBufferSize.
    /// </summary>
    public static int SetMonitorBufferSize(IntPtr handle, int size) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.SetMonitorBufferSize(handle, size);
        case BackendKind.LibudevSo0: return LibudevSo0.SetReceiveBufferSize(handle, size);
        case BackendKind.LibudevSo1: return LibudevSo1.SetMonitorBufferSize(handle, size);
      }
      return -1;
    }

    /// <summary>
    /// The -1 fallback is never a valid POSIX file descriptor, so a missing binding reads as a
    /// monitor without one.
    /// </summary>
    public static int MonitorFileDescriptor(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.MonitorFileDescriptor(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetMonitorFd(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.MonitorFileDescriptor(handle);
      }
      return -1;
    }

    /// <summary>
    /// Zero is the fallback without a binding; test the handle before reading from it.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.ReceiveDevice(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.ReceiveDevice(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.ReceiveDevice(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// devtype is forwarded as given, including null; the router checks neither string. LibudevSo0
    /// calls this AddFilterSubsystemDevtype.
    /// </summary>
    public static int AddMonitorSubsystemFilter(IntPtr handle, string subsystem, string devtype) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddMonitorSubsystemFilter(handle, subsystem, devtype);
        case BackendKind.LibudevSo0: return LibudevSo0.AddFilterSubsystemDevtype(handle, subsystem, devtype);
        case BackendKind.LibudevSo1: return LibudevSo1.AddMonitorSubsystemFilter(handle, subsystem, devtype);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this AddFilterTag.
    /// </summary>
    public static int AddMonitorTagFilter(IntPtr handle, string tag) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.AddMonitorTagFilter(handle, tag);
        case BackendKind.LibudevSo0: return LibudevSo0.AddFilterTag(handle, tag);
        case BackendKind.LibudevSo1: return LibudevSo1.AddMonitorTagFilter(handle, tag);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this UpdateFilter; -1 without a binding.
    /// </summary>
    public static int UpdateMonitorFilter(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.UpdateMonitorFilter(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.UpdateFilter(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.UpdateMonitorFilter(handle);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this RemoveFilter.
    /// </summary>
    public static int RemoveMonitorFilter(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.RemoveMonitorFilter(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.RemoveFilter(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.RemoveMonitorFilter(handle);
      }
      return -1;
    }

    /// <summary>
    /// Retains a queue handle. Pair it with ReleaseQueue.
    /// </summary>
    public static IntPtr RetainQueue(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.RetainQueue(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.RetainQueue(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.RetainQueue(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Does nothing when no binding loaded.
    /// </summary>
    public static void ReleaseQueue(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: LibudevSo.ReleaseQueue(handle); break;
        case BackendKind.LibudevSo0: LibudevSo0.ReleaseQueue(handle); break;
        case BackendKind.LibudevSo1: LibudevSo1.ReleaseQueue(handle); break;
      }
    }

    /// <summary>
    /// LibudevSo0 calls this GetQueueContext.
    /// </summary>
    public static IntPtr QueueContext(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.QueueContext(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetQueueContext(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.QueueContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 routes this to GetQueueContextAlt while the others use QueueContextCopy; as with
    /// QueueContext, handle is forwarded unchanged.
    /// </summary>
    public static IntPtr QueueContextCopy(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.QueueContextCopy(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetQueueContextAlt(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.QueueContextCopy(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Same name in all three bindings; the -1 fallback is nonzero.
    /// </summary>
    public static int IsQueueUdevActive(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.IsQueueUdevActive(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.IsQueueUdevActive(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.IsQueueUdevActive(handle);
      }
      return -1;
    }

    /// <summary>
    /// The -1 fallback is nonzero, so a zero-or-not test would report a missing library as an empty
    /// queue.
    /// </summary>
    public static int IsQueueEmpty(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.IsQueueEmpty(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.IsQueueEmpty(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.IsQueueEmpty(handle);
      }
      return -1;
    }

    /// <summary>
    /// Asks whether the sequence number seqnum has finished.
    /// </summary>
    public static int IsSeqnumFinished(IntPtr handle, IntPtr seqnum) {
      // seqnum is an IntPtr, the type DeviceSequenceNumber returns.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.IsSeqnumFinished(handle, seqnum);
        case BackendKind.LibudevSo0: return LibudevSo0.IsSeqnumFinished(handle, seqnum);
        case BackendKind.LibudevSo1: return LibudevSo1.IsSeqnumFinished(handle, seqnum);
      }
      return -1;
    }

    /// <summary>
    /// Asks whether the range from start to end has finished.
    /// </summary>
    public static int IsSeqnumSequenceFinished(IntPtr handle, IntPtr start, IntPtr end) {
      // start and end are forwarded unchanged; the router does not check that start comes before
      // end.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.IsSeqnumSequenceFinished(handle, start, end);
        case BackendKind.LibudevSo0: return LibudevSo0.IsSeqnumSequenceFinished(handle, start, end);
        case BackendKind.LibudevSo1: return LibudevSo1.IsSeqnumSequenceFinished(handle, start, end);
      }
      return -1;
    }

    /// <summary>
    /// LibudevSo0 calls this GetQueuedEntry; zero without a binding.
    /// </summary>
    public static IntPtr QueuedListEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.QueuedListEntry(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetQueuedEntry(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.QueuedListEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this GetKernelSeqnum.
    /// </summary>
    public static IntPtr KernelSeqnum(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.KernelSeqnum(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetKernelSeqnum(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.KernelSeqnum(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// LibudevSo0 calls this GetUdevSeqnum.
    /// </summary>
    public static IntPtr UdevSeqnum(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.UdevSeqnum(handle);
        case BackendKind.LibudevSo0: return LibudevSo0.GetUdevSeqnum(handle);
        case BackendKind.LibudevSo1: return LibudevSo1.UdevSeqnum(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Encodes str into buffer, limited to length. It returns the binding's result
    /// code, or -1 when no backend loaded.
    /// </summary>
    public static int EncodeString(string str, IntPtr buffer, IntPtr length) {
      // length is an IntPtr, so its width follows the process pointer size; str and buffer are
      // forwarded unchecked.
      switch (activeBackend) {
        case BackendKind.LibudevSo: return LibudevSo.EncodeString(str, buffer, length);
        case BackendKind.LibudevSo0: return LibudevSo0.EncodeString(str, buffer, length);
        case BackendKind.LibudevSo1: return LibudevSo1.EncodeString(str, buffer, length);
      }
      return -1;
    }
}
