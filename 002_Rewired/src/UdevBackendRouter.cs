using System;
using System.Runtime.InteropServices;

internal static class UdevBackendRouter {
    private enum BackendKind {
        Unset,
        Primary,
        Secondary,
        Tertiary
    }

    /// <summary>
    /// CharSet constant exposed for declarations that refer to it. Nothing in this class uses it.
    /// </summary>
    public const CharSet DefaultCharSet = CharSet.Unicode;

    /// <summary>
    /// Written only in the static constructor, so its value is fixed for the process lifetime once
    /// the class has been initialised.
    /// </summary>
    private static readonly BackendKind activeBackend;

    /// <summary>
    /// Probes the candidate bindings once, when the class is first touched. The first binding whose
    /// CreateContext call does not throw is picked, and every wrapper below dispatches on that
    /// choice for the rest of the process. The probe order is UdevNative2, then UdevNative, then
    /// UdevNative3. Changing that order changes which binding wins on a system where more than one
    /// loads.
    /// </summary>
    static UdevBackendRouter() {
      // Set before any probe so that, if all three fail, the field stays Unset. Every wrapper then
      // falls through to its default return: IntPtr.Zero, -1 or default(NativeUtf8String). The
      // void wrappers do nothing.
      activeBackend = BackendKind.Unset;
      try {
        // Any exception from the call, such as a failed library load or a missing entry point,
        // drops to the next candidate. A context of IntPtr.Zero still counts as success, because
        // only a throw rejects a binding.
        IntPtr context = UdevNative2.CreateContext();
        if (context != IntPtr.Zero) {
          // The probe context is released straight away so that choosing a backend leaves no
          // handle behind.
          UdevNative2.ReleaseContext(context);
        }
        // Assigned only after the native call returned without throwing. A binding that fails
        // part-way is therefore never selected.
        activeBackend = BackendKind.Primary;
        return;
      } catch { }
      try {
        IntPtr context = UdevNative.CreateContext();
        if (context != IntPtr.Zero) {
            UdevNative.ReleaseContext(context);
        }
        // UdevNative is tried second but maps to Tertiary, while UdevNative3 maps to Secondary.
        // The enum names do not follow probe order, so the switches below must keep this same
        // class-to-kind mapping.
        activeBackend = BackendKind.Tertiary;
        return;
      } catch { }
      try {
        IntPtr context = UdevNative3.CreateContext();
        if (context != IntPtr.Zero) {
          UdevNative3.ReleaseContext(context);
        }
        activeBackend = BackendKind.Secondary;
        return;
      } catch { }
      // Reached only when all three probes threw. The class still loads, and every call afterwards
      // returns its default instead of throwing.
      Rewired.Logger.Log("Libudev was not found! This is a required dependency.");
    }

    /// <summary>
    /// Returns whatever RetainContext of the active binding returns for handle, or IntPtr.Zero when
    /// no backend loaded.
    /// </summary>
    public static IntPtr GetParentDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.RetainContext(handle);
        case BackendKind.Secondary: return UdevNative3.RetainContext(handle);
        case BackendKind.Tertiary: return UdevNative.RetainContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Hands handle to ReleaseContext of the active binding. Pair it with a context obtained from
    /// CreateContext or GetParentDevice.
    /// </summary>
    public static void ReleaseHandle(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary:
          UdevNative2.ReleaseContext(handle);
          break;
        case BackendKind.Secondary:
          UdevNative3.ReleaseContext(handle);
          break;
        case BackendKind.Tertiary:
          UdevNative.ReleaseContext(handle);
          break;
      }
    }

    /// <summary>
    /// Creates a context through the active binding. With no backend, the result is IntPtr.Zero and
    /// nothing is allocated.
    /// </summary>
    public static IntPtr CreateContext() {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.CreateContext();
        case BackendKind.Secondary: return UdevNative3.CreateContext();
        case BackendKind.Tertiary: return UdevNative.CreateContext();
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Returns the context log priority from the active binding. With no backend, the result is -1.
    /// </summary>
    public static int GetMonitorFd(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ContextLogPriority(handle);
        case BackendKind.Secondary: return UdevNative3.GetLogPriority(handle);
        case BackendKind.Tertiary: return UdevNative.ContextLogPriority(handle);
      }
      return -1;
    }

    /// <summary>
    /// Sets the context log priority. With no backend, this does nothing.
    /// </summary>
    public static void SetOption(IntPtr handle, int priority) {
      switch (activeBackend) {
        case BackendKind.Primary: UdevNative2.SetContextLogPriority(handle, priority); break;
        case BackendKind.Secondary: UdevNative3.SetLogPriority(handle, priority); break;
        case BackendKind.Tertiary: UdevNative.SetContextLogPriority(handle, priority); break;
      }
    }

    /// <summary>
    /// Each string getter returns default(NativeUtf8String) when no backend loaded. Callers
    /// converting the result must allow for that value.
    /// </summary>
    public static NativeUtf8String GetDeviceInfo(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ReadSysPath(handle);
        case BackendKind.Secondary: return UdevNative3.GetSysPath(handle);
        case BackendKind.Tertiary: return UdevNative.ReadSysPath(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceDetails(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ReadDevPath(handle);
        case BackendKind.Secondary: return UdevNative3.GetDevPath(handle);
        case BackendKind.Tertiary: return UdevNative.ReadDevPath(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceHandle(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ReadRunPath(handle);
        case BackendKind.Secondary: return UdevNative3.GetRunPath(handle);
        case BackendKind.Tertiary: return UdevNative.ReadRunPath(handle);
      }
      return default(NativeUtf8String);
    }

    public static IntPtr GetDevicePointer(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ReadUserData(handle);
        case BackendKind.Secondary: return UdevNative3.GetUserData(handle);
        case BackendKind.Tertiary: return UdevNative.ReadUserData(handle);
      }
      return IntPtr.Zero;
    }

    public static void AttachDevice(IntPtr handle, IntPtr other) {
      switch (activeBackend) {
        case BackendKind.Primary: UdevNative2.WriteUserData(handle, other); break;
        case BackendKind.Secondary: UdevNative3.SetUserData(handle, other); break;
        case BackendKind.Tertiary: UdevNative.WriteUserData(handle, other); break;
      }
    }

    /// <summary>
    /// Retains an enumerator handle through the active binding. Release it with CloseDevice.
    /// </summary>
    public static IntPtr OpenDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.RetainEnumerator(handle);
        case BackendKind.Secondary: return UdevNative3.RetainEnumerator(handle);
        case BackendKind.Tertiary: return UdevNative.RetainEnumerator(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Releases an enumerator handle that was obtained from GetDeviceNode or OpenDevice.
    /// </summary>
    public static void CloseDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: UdevNative2.ReleaseEnumerator(handle); break;
        case BackendKind.Secondary: UdevNative3.ReleaseEnumerator(handle); break;
        case BackendKind.Tertiary: UdevNative.ReleaseEnumerator(handle); break;
      }
    }

    public static IntPtr GetSubsystemDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.EnumeratorContext(handle);
        case BackendKind.Secondary: return UdevNative3.GetEnumeratorContext(handle);
        case BackendKind.Tertiary: return UdevNative.EnumeratorContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Creates an enumerator for the given context. It returns IntPtr.Zero when no backend loaded.
    /// </summary>
    public static IntPtr GetDeviceNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.CreateEnumerator(handle);
        case BackendKind.Secondary: return UdevNative3.CreateEnumerator(handle);
        case BackendKind.Tertiary: return UdevNative.CreateEnumerator(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// The integer filter and scan wrappers return -1 when no backend loaded. Otherwise they pass
    /// through the binding's own result code unchanged.
    /// </summary>
    public static int SetDeviceProperty(IntPtr handle, string subsystem) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddSubsystemMatch(handle, subsystem);
        case BackendKind.Secondary: return UdevNative3.AddMatchSubsystem(handle, subsystem);
        case BackendKind.Tertiary: return UdevNative.AddSubsystemMatch(handle, subsystem);
      }
      return -1;
    }

    /// <summary>
    /// Adds a subsystem exclusion to the enumerator, not a match.
    /// </summary>
    public static int GetDeviceProperty(IntPtr handle, string subsystem) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddSubsystemExclusion(handle, subsystem);
        case BackendKind.Secondary: return UdevNative3.AddNoMatchSubsystem(handle, subsystem);
        case BackendKind.Tertiary: return UdevNative.AddSubsystemExclusion(handle, subsystem);
      }
      return -1;
    }

    public static int SetDeviceAttribute(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddAttributeMatch(handle, name, value);
        case BackendKind.Secondary: return UdevNative3.AddMatchSysattr(handle, name, value);
        case BackendKind.Tertiary: return UdevNative.AddAttributeMatch(handle, name, value);
      }
      return -1;
    }

    /// <summary>
    /// Adds a sysattr exclusion with the given name and value.
    /// </summary>
    public static int GetDeviceAttribute(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddAttributeExclusion(handle, name, value);
        case BackendKind.Secondary: return UdevNative3.AddNoMatchSysattr(handle, name, value);
        case BackendKind.Tertiary: return UdevNative.AddAttributeExclusion(handle, name, value);
      }
      return -1;
    }

    /// <summary>
    /// Adds a property match with the given name and value.
    /// </summary>
    public static int SetTagFilter(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddPropertyMatch(handle, name, value);
        case BackendKind.Secondary: return UdevNative3.AddMatchProperty(handle, name, value);
        case BackendKind.Tertiary: return UdevNative.AddPropertyMatch(handle, name, value);
      }
      return -1;
    }

    public static int AddMatchTag(IntPtr handle, string value) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddTagMatch(handle, value);
        case BackendKind.Secondary: return UdevNative3.AddMatchTag(handle, value);
        case BackendKind.Tertiary: return UdevNative.AddTagMatch(handle, value);
      }
      return -1;
    }

    /// <summary>
    /// Restricts the enumerator to children of other.
    /// </summary>
    public static int CompareDevices(IntPtr handle, IntPtr other) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddParentMatch(handle, other);
        case BackendKind.Secondary: return UdevNative3.AddMatchParent(handle, other);
        case BackendKind.Tertiary: return UdevNative.AddParentMatch(handle, other);
      }
      return -1;
    }

    /// <summary>
    /// Restricts the enumerator to initialised devices. It returns the binding's result code, not a
    /// count.
    /// </summary>
    public static int GetDeviceCount(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.IsInitializedMatch(handle);
        case BackendKind.Secondary: return UdevNative3.IsEnumeratorInitialized(handle);
        case BackendKind.Tertiary: return UdevNative.IsInitializedMatch(handle);
      }
      return -1;
    }

    public static int GetPropertyValue(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddSysnameMatch(handle, name);
        case BackendKind.Secondary: return UdevNative3.AddMatchSysname(handle, name);
        case BackendKind.Tertiary: return UdevNative.AddSysnameMatch(handle, name);
      }
      return -1;
    }

    public static int GetPropertyIndex(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddSyspathMatch(handle, name);
        case BackendKind.Secondary: return UdevNative3.AddSyspath(handle, name);
        case BackendKind.Tertiary: return UdevNative.AddSyspathMatch(handle, name);
      }
      return -1;
    }

    /// <summary>
    /// Runs the device scan on the enumerator and returns the binding's status code.
    /// </summary>
    public static int GetDevNum(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ScanDevices(handle);
        case BackendKind.Secondary: return UdevNative3.ScanDevices(handle);
        case BackendKind.Tertiary: return UdevNative.ScanDevices(handle);
      }
      return -1;
    }

    /// <summary>
    /// Runs the subsystem scan on the enumerator.
    /// </summary>
    public static int GetMonitorFlags(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ScanSubsystems(handle);
        case BackendKind.Secondary: return UdevNative3.ScanSubsystems(handle);
        case BackendKind.Tertiary: return UdevNative.ScanSubsystems(handle);
      }
      return -1;
    }

    /// <summary>
    /// Returns the first entry of the enumerator's result list. Step through it with
    /// GetDeviceSyspathNode.
    /// </summary>
    public static IntPtr GetNextListEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.EnumerateListEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetEnumeratedEntries(handle);
        case BackendKind.Tertiary: return UdevNative.EnumerateListEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Retains a device handle. Each retain needs a matching ReferenceDevice call.
    /// </summary>
    public static IntPtr GetFirstListEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.RetainDevice(handle);
        case BackendKind.Secondary: return UdevNative3.RetainDevice(handle);
        case BackendKind.Tertiary: return UdevNative.RetainDevice(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Releases a device handle through the active binding.
    /// </summary>
    public static void ReferenceDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: UdevNative2.ReleaseDevice(handle); break;
        case BackendKind.Secondary: UdevNative3.ReleaseDevice(handle); break;
        case BackendKind.Tertiary: UdevNative.ReleaseDevice(handle); break;
      }
    }

    public static IntPtr GetDeviceParentRef(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceContext(handle);
        case BackendKind.Secondary: return UdevNative3.GetDeviceContext(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Creates a device from a syspath within the given context.
    /// </summary>
    public static IntPtr OpenDeviceByName(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceFromSyspath(handle, name);
        case BackendKind.Secondary: return UdevNative3.CreateDeviceFromSyspath(handle, name);
        case BackendKind.Tertiary: return UdevNative.DeviceFromSyspath(handle, name);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Creates a device from a type character and a device number.
    /// </summary>
    public static IntPtr AddDeviceFilter(IntPtr handle, char name, IntPtr value) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceFromDevnum(handle, name, value);
        case BackendKind.Secondary: return UdevNative3.CreateDeviceFromDevnum(handle, name, value);
        case BackendKind.Tertiary: return UdevNative.DeviceFromDevnum(handle, name, value);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Creates a device from a subsystem and a sysname.
    /// </summary>
    public static IntPtr CreateMonitor(IntPtr handle, string name, string value) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceFromSubsystemSysname(handle, name, value);
        case BackendKind.Secondary: return UdevNative3.CreateDeviceFromSubsystemSysname(handle, name, value);
        case BackendKind.Tertiary: return UdevNative.DeviceFromSubsystemSysname(handle, name, value);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Creates a device from the environment for the given context.
    /// </summary>
    public static IntPtr GetMonitorSocket(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceFromEnvironment(handle);
        case BackendKind.Secondary: return UdevNative3.CreateDeviceFromEnvironment(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceFromEnvironment(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Returns the parent device of handle. This is the step that FindParentWithSubsystem repeats.
    /// </summary>
    public static IntPtr GetNextDevice(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ParentDevice(handle);
        case BackendKind.Secondary: return UdevNative3.GetParentDevice(handle);
        case BackendKind.Tertiary: return UdevNative.ParentDevice(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Public entry point for the parent search. It takes the same arguments and returns the same
    /// result as FindParentWithSubsystem.
    /// </summary>
    public static IntPtr FindDeviceBySubsystem(IntPtr handle, string subsystem, string devtype) {
      return FindParentWithSubsystem(handle, subsystem, devtype);
    }

    /// <summary>
    /// Walks upward from the parent of handle, so handle itself is never tested. A null handle
    /// yields IntPtr.Zero without validating subsystem.
    /// </summary>
    private static IntPtr FindParentWithSubsystem(IntPtr handle, string subsystem, string devtype) {
        if (handle == IntPtr.Zero) {
          return IntPtr.Zero;
        }
        // This check sits outside the try blocks, so the exception reaches the caller. A match on
        // an empty subsystem is refused rather than treated as a match on anything.
        if (string.IsNullOrEmpty(subsystem)) {
            throw new System.ArgumentNullException("subsystem cannot be blank.");
        }
        try {
            // Walk up the parent chain until a device with the requested subsystem is found
            IntPtr current = handle;
            // Each step replaces current with the parent of the previous device. The loop ends
            // once the chain returns IntPtr.Zero, and in that case IntPtr.Zero is returned.
            while ((current = GetNextDevice(current)) != IntPtr.Zero) {
                try {
                    // The NativeUtf8String is converted to a managed string here so that it can be
                    // compared with ordinary string methods.
                    string actualSubsystem = (string)GetDeviceSysname(current);

                    // Check the subsystem value
                    if (!string.IsNullOrEmpty(actualSubsystem)) {
                        // Matching is ordinal and ignores case.
                        if (!subsystem.Equals(actualSubsystem, System.StringComparison.OrdinalIgnoreCase)) {
                            continue;
                        }
                    } else {
                        // A device whose subsystem reads as null or empty is skipped.
                        continue;
                    }

                    // Do we have a device type to refine by
                    if (!string.IsNullOrEmpty(devtype)) {
                        // Check the device type value
                        string actualDevtype = (string)GetDeviceValue(current);
                        // When devtype is given, a device with a matching subsystem but a
                        // different devtype does not end the walk. The loop keeps climbing to
                        // later parents.
                        if (devtype.Equals(actualDevtype, System.StringComparison.OrdinalIgnoreCase)) {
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

        // Any exception thrown while reading one device is swallowed inside the loop, which then
        // moves on to the next parent. An exception outside the loop also ends here, so a failure
        // looks the same as "no such parent".
        return IntPtr.Zero;
    }

    public static NativeUtf8String GetDeviceDevnode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DevicePath(handle);
        case BackendKind.Secondary: return UdevNative3.GetDevPathString(handle);
        case BackendKind.Tertiary: return UdevNative.DevicePath(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Returns the device subsystem. FindParentWithSubsystem compares against this value.
    /// </summary>
    public static NativeUtf8String GetDeviceSysname(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSubsystem(handle);
        case BackendKind.Secondary: return UdevNative3.GetSubsystemString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceSubsystem(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Returns the device type. FindParentWithSubsystem compares against this value when devtype is
    /// given.
    /// </summary>
    public static NativeUtf8String GetDeviceValue(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceType(handle);
        case BackendKind.Secondary: return UdevNative3.GetDevTypeString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceType(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceSysattrs(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSysPath(handle);
        case BackendKind.Secondary: return UdevNative3.GetSyspathString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceSysPath(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceDriver(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSysName(handle);
        case BackendKind.Secondary: return UdevNative3.GetSysnameString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceSysName(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceAction(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSysNum(handle);
        case BackendKind.Secondary: return UdevNative3.GetSysnumString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceSysNum(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceSeq(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceNode(handle);
        case BackendKind.Secondary: return UdevNative3.GetDevnodeString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceNode(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Returns the binding's initialised flag for the device.
    /// </summary>
    public static int GetDeviceIndex(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.IsDeviceInitialized(handle);
        case BackendKind.Secondary: return UdevNative3.IsDeviceInitialized(handle);
        case BackendKind.Tertiary: return UdevNative.IsDeviceInitialized(handle);
      }
      return -1;
    }

    public static IntPtr GetDeviceUser(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceLinksEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetDevlinksEntry(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceLinksEntry(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceTags(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DevicePropertiesEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetPropertiesEntry(handle);
        case BackendKind.Tertiary: return UdevNative.DevicePropertiesEntry(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceDevtype(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceTagsEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetTagsEntry(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceTagsEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Looks up a device property by key.
    /// </summary>
    public static NativeUtf8String GetDeviceSysattrValue(IntPtr handle, string key) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DevicePropertyValue(handle, key);
        case BackendKind.Secondary: return UdevNative3.GetPropertyValue(handle, key);
        case BackendKind.Tertiary: return UdevNative.DevicePropertyValue(handle, key);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceLinks(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceDriver(handle);
        case BackendKind.Secondary: return UdevNative3.GetDriverString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceDriver(handle);
      }
      return default(NativeUtf8String);
    }

    public static IntPtr GetDeviceMajor(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceNumber(handle);
        case BackendKind.Secondary: return UdevNative3.GetDevnum(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceNumber(handle);
      }
      return IntPtr.Zero;
    }

    public static NativeUtf8String GetDeviceMinor(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceAction(handle);
        case BackendKind.Secondary: return UdevNative3.GetActionString(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceAction(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Looks up a sysattr value by key.
    /// </summary>
    public static NativeUtf8String GetDeviceSysattrEntry(IntPtr handle, string key) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSysattrValue(handle, key);
        case BackendKind.Secondary: return UdevNative3.GetSysattrValue(handle, key);
        case BackendKind.Tertiary: return UdevNative.DeviceSysattrValue(handle, key);
      }
      return default(NativeUtf8String);
    }

    public static IntPtr GetDeviceParentNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSysattrEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetSysattrEntry(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceSysattrEntry(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceSubsystemNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceSequenceNumber(handle);
        case BackendKind.Secondary: return UdevNative3.GetSeqnum(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceSequenceNumber(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceNodeList(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceUsecSinceInitialized(handle);
        case BackendKind.Secondary: return UdevNative3.GetUsecSinceInitialized(handle);
        case BackendKind.Tertiary: return UdevNative.DeviceUsecSinceInitialized(handle);
      }
      return IntPtr.Zero;
    }

    public static int GetDeviceNumber(IntPtr handle, string tag) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.DeviceHasTag(handle, tag);
        case BackendKind.Secondary: return UdevNative3.HasTag(handle, tag);
        case BackendKind.Tertiary: return UdevNative.DeviceHasTag(handle, tag);
      }
      return -1;
    }

    /// <summary>
    /// Advances a list entry and returns IntPtr.Zero after the last one, or always when no backend
    /// loaded.
    /// </summary>
    public static IntPtr GetDeviceSyspathNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.NextListEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetNextListEntry(handle);
        case BackendKind.Tertiary: return UdevNative.NextListEntry(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Finds a list entry by name, starting from handle.
    /// </summary>
    public static IntPtr GetDeviceByPath(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ListEntryByName(handle, name);
        case BackendKind.Secondary: return UdevNative3.GetListEntryByName(handle, name);
        case BackendKind.Tertiary: return UdevNative.ListEntryByName(handle, name);
      }
      return IntPtr.Zero;
    }

    public static NativeUtf8String GetDeviceTagsEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ListEntryName(handle);
        case BackendKind.Secondary: return UdevNative3.GetEntryName(handle);
        case BackendKind.Tertiary: return UdevNative.ListEntryName(handle);
      }
      return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDeviceSeqnumEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ListEntryValue(handle);
        case BackendKind.Secondary: return UdevNative3.GetEntryValue(handle);
        case BackendKind.Tertiary: return UdevNative.ListEntryValue(handle);
      }
      return default(NativeUtf8String);
    }

    /// <summary>
    /// Retains a monitor handle. Pair it with ReleaseMonitor.
    /// </summary>
    public static IntPtr GetDeviceFlagsNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.RetainMonitor(handle);
        case BackendKind.Secondary: return UdevNative3.RetainMonitor(handle);
        case BackendKind.Tertiary: return UdevNative.RetainMonitor(handle);
      }
      return IntPtr.Zero;
    }

    public static void ReleaseMonitor(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: UdevNative2.ReleaseMonitor(handle); break;
        case BackendKind.Secondary: UdevNative3.ReleaseMonitor(handle); break;
        case BackendKind.Tertiary: UdevNative.ReleaseMonitor(handle); break;
      }
    }

    public static IntPtr GetDeviceDriverNode(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.MonitorContext(handle);
        case BackendKind.Secondary: return UdevNative3.GetMonitorContext(handle);
        case BackendKind.Tertiary: return UdevNative.MonitorContext(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Creates a netlink monitor for the given context and name.
    /// </summary>
    public static IntPtr GetDeviceAttributeValue(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.CreateNetlinkMonitor(handle, name);
        case BackendKind.Secondary: return UdevNative3.CreateMonitorFromNetlink(handle, name);
        case BackendKind.Tertiary: return UdevNative.CreateNetlinkMonitor(handle, name);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceCurrentTag(IntPtr handle, string subsystem) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.CreateSocketMonitor(handle, subsystem);
        case BackendKind.Secondary: return UdevNative3.CreateMonitorFromSocket(handle, subsystem);
        case BackendKind.Tertiary: return UdevNative.CreateSocketMonitor(handle, subsystem);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Turns on receiving for the monitor. Set filters first, so that they apply to what is
    /// received.
    /// </summary>
    public static int GetDeviceTagCount(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.EnableMonitorReceiving(handle);
        case BackendKind.Secondary: return UdevNative3.EnableReceiving(handle);
        case BackendKind.Tertiary: return UdevNative.EnableMonitorReceiving(handle);
      }
      return -1;
    }

    /// <summary>
    /// Sets the monitor receive buffer size to size.
    /// </summary>
    public static int SetDeviceFlag(IntPtr handle, int size) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.SetMonitorBufferSize(handle, size);
        case BackendKind.Secondary: return UdevNative3.SetReceiveBufferSize(handle, size);
        case BackendKind.Tertiary: return UdevNative.SetMonitorBufferSize(handle, size);
      }
      return -1;
    }

    /// <summary>
    /// Returns the monitor file descriptor, or -1 when no backend loaded. Callers can treat -1 as
    /// "nothing to poll".
    /// </summary>
    public static int GetDeviceFd(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.MonitorFileDescriptor(handle);
        case BackendKind.Secondary: return UdevNative3.GetMonitorFd(handle);
        case BackendKind.Tertiary: return UdevNative.MonitorFileDescriptor(handle);
      }
      return -1;
    }

    /// <summary>
    /// Receives the next device from the monitor, or IntPtr.Zero when there is none or no backend
    /// loaded.
    /// </summary>
    public static IntPtr GetDeviceSyspathParent(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.ReceiveDevice(handle);
        case BackendKind.Secondary: return UdevNative3.ReceiveDevice(handle);
        case BackendKind.Tertiary: return UdevNative.ReceiveDevice(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Adds a subsystem and devtype filter to the monitor.
    /// </summary>
    public static int SetDeviceSysattrValue(IntPtr handle, string subsystem, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddMonitorSubsystemFilter(handle, subsystem, name);
        case BackendKind.Secondary: return UdevNative3.AddFilterSubsystemDevtype(handle, subsystem, name);
        case BackendKind.Tertiary: return UdevNative.AddMonitorSubsystemFilter(handle, subsystem, name);
      }
      return -1;
    }

    public static int EnableMonitorFilter(IntPtr handle, string name) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.AddMonitorTagFilter(handle, name);
        case BackendKind.Secondary: return UdevNative3.AddFilterTag(handle, name);
        case BackendKind.Tertiary: return UdevNative.AddMonitorTagFilter(handle, name);
      }
      return -1;
    }

    /// <summary>
    /// Applies the monitor filters that have been added.
    /// </summary>
    public static int GetDeviceMonitorFd(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.UpdateMonitorFilter(handle);
        case BackendKind.Secondary: return UdevNative3.UpdateFilter(handle);
        case BackendKind.Tertiary: return UdevNative.UpdateMonitorFilter(handle);
      }
      return -1;
    }

    /// <summary>
    /// Removes the monitor filters.
    /// </summary>
    public static int GetDeviceBusnum(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.RemoveMonitorFilter(handle);
        case BackendKind.Secondary: return UdevNative3.RemoveFilter(handle);
        case BackendKind.Tertiary: return UdevNative.RemoveMonitorFilter(handle);
      }
      return -1;
    }

    /// <summary>
    /// Retains a queue handle. Pair it with ReleaseDeviceList.
    /// </summary>
    public static IntPtr GetDeviceSubsystemList(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.RetainQueue(handle);
        case BackendKind.Secondary: return UdevNative3.RetainQueue(handle);
        case BackendKind.Tertiary: return UdevNative.RetainQueue(handle);
      }
      return IntPtr.Zero;
    }

    public static void ReleaseDeviceList(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: UdevNative2.ReleaseQueue(handle); break;
        case BackendKind.Secondary: UdevNative3.ReleaseQueue(handle); break;
        case BackendKind.Tertiary: UdevNative.ReleaseQueue(handle); break;
      }
    }

    public static IntPtr GetDeviceNext(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.QueueContext(handle);
        case BackendKind.Secondary: return UdevNative3.GetQueueContext(handle);
        case BackendKind.Tertiary: return UdevNative.QueueContext(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceRef(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.QueueContextCopy(handle);
        case BackendKind.Secondary: return UdevNative3.GetQueueContextAlt(handle);
        case BackendKind.Tertiary: return UdevNative.QueueContextCopy(handle);
      }
      return IntPtr.Zero;
    }

    public static int GetDeviceUsec(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.IsQueueUdevActive(handle);
        case BackendKind.Secondary: return UdevNative3.IsQueueUdevActive(handle);
        case BackendKind.Tertiary: return UdevNative.IsQueueUdevActive(handle);
      }
      return -1;
    }

    /// <summary>
    /// Returns the binding's queue-empty flag.
    /// </summary>
    public static int GetDeviceSeqnumInt(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.IsQueueEmpty(handle);
        case BackendKind.Secondary: return UdevNative3.IsQueueEmpty(handle);
        case BackendKind.Tertiary: return UdevNative.IsQueueEmpty(handle);
      }
      return -1;
    }

    /// <summary>
    /// Asks whether the sequence number other has finished.
    /// </summary>
    public static int CompareDeviceRefs(IntPtr handle, IntPtr other) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.IsSeqnumFinished(handle, other);
        case BackendKind.Secondary: return UdevNative3.IsSeqnumFinished(handle, other);
        case BackendKind.Tertiary: return UdevNative.IsSeqnumFinished(handle, other);
      }
      return -1;
    }

    /// <summary>
    /// Asks whether the range from other to third has finished.
    /// </summary>
    public static int EnumerateDevices(IntPtr handle, IntPtr other, IntPtr third) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.IsSeqnumSequenceFinished(handle, other, third);
        case BackendKind.Secondary: return UdevNative3.IsSeqnumSequenceFinished(handle, other, third);
        case BackendKind.Tertiary: return UdevNative.IsSeqnumSequenceFinished(handle, other, third);
      }
      return -1;
    }

    public static IntPtr GetDeviceEnumerator(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.QueuedListEntry(handle);
        case BackendKind.Secondary: return UdevNative3.GetQueuedEntry(handle);
        case BackendKind.Tertiary: return UdevNative.QueuedListEntry(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceListEntry(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.KernelSeqnum(handle);
        case BackendKind.Secondary: return UdevNative3.GetKernelSeqnum(handle);
        case BackendKind.Tertiary: return UdevNative.KernelSeqnum(handle);
      }
      return IntPtr.Zero;
    }

    public static IntPtr GetDeviceSyspathRef(IntPtr handle) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.UdevSeqnum(handle);
        case BackendKind.Secondary: return UdevNative3.GetUdevSeqnum(handle);
        case BackendKind.Tertiary: return UdevNative.UdevSeqnum(handle);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Encodes key into the buffer at other, limited to length. It returns the binding's result
    /// code, or -1 when no backend loaded.
    /// </summary>
    public static int SetupMonitorFilter(string key, IntPtr other, IntPtr length) {
      switch (activeBackend) {
        case BackendKind.Primary: return UdevNative2.EncodeString(key, other, length);
        case BackendKind.Secondary: return UdevNative3.EncodeString(key, other, length);
        case BackendKind.Tertiary: return UdevNative.EncodeString(key, other, length);
      }
      return -1;
    }
}
