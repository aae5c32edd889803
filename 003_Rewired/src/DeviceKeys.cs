/*
 * Holds the exact string names of device and element properties as constants, and lazily builds a
 * CfStringRef wrapper for many of them. Each Key property checks its own cache field. It creates a
 * new CfStringRef from the matching constant on the first read, or again whenever the stored one
 * is null or reports IsInvalid. Otherwise it returns the same stored instance. Small enums follow:
 * two on/off states, a zero-based step index, one-bit element flags, element types and report
 * types.
 */
using System;

/// <summary>
/// Static, so every cache field is shared by all code in the process that reads it. A wrapper built
/// on one read is the object every later read gets until it becomes invalid.
/// </summary>
internal static class DeviceKeys {

    /// <summary>
    /// Each constant is the exact text that the matching Key property below passes to the
    /// CfStringRef constructor, so the spelling and case here decide the wrapped string, not the
    /// member name.
    /// </summary>
    public const string IOHIDDevice = "IOHIDDevice";
    public const string Transport = "Transport";
    public const string VendorID = "VendorID";
    public const string VendorIDSource = "VendorIDSource";
    public const string ProductID = "ProductID";
    public const string VersionNumber = "VersionNumber";
    public const string Manufacturer = "Manufacturer";
    public const string Product = "Product";
    public const string SerialNumber = "SerialNumber";
    public const string CountryCode = "CountryCode";
    public const string StandardType = "StandardType";
    public const string LocationID = "LocationID";
    public const string DeviceUsage = "DeviceUsage";
    public const string DeviceUsagePage = "DeviceUsagePage";
    public const string DeviceUsagePairs = "DeviceUsagePairs";
    public const string PrimaryUsage = "PrimaryUsage";
    public const string PrimaryUsagePage = "PrimaryUsagePage";
    public const string MaxInputReportSize = "MaxInputReportSize";
    public const string MaxOutputReportSize = "MaxOutputReportSize";
    public const string MaxFeatureReportSize = "MaxFeatureReportSize";
    public const string ReportInterval = "ReportInterval";
    public const string SampleInterval = "SampleInterval";
    public const string ReportDescriptor = "ReportDescriptor";
    public const string Reset = "Reset";
    public const string KeyboardLanguage = "KeyboardLanguage";
    /// <summary>
    /// The value is lowercase with underscores, unlike the member name; AltHandlerIdKey wraps this
    /// exact text.
    /// </summary>
    public const string AltHandlerId = "alt_handler_id";
    /// <summary>
    /// The value contains a hyphen that the member name lacks; BuiltInKey wraps the hyphenated
    /// text.
    /// </summary>
    public const string BuiltIn = "Built-In";
    public const string DisplayIntegrated = "DisplayIntegrated";
    public const string ProductIdMask = "ProductIDMask";
    public const string ProductIdArray = "ProductIDArray";
    public const string HidPowerOnDelayNs = "HIDPowerOnDelayNS";
    /// <summary>
    /// The constants from Usb through Spu have no Key property in this class, so only their plain
    /// strings are available here.
    /// </summary>
    public const string Usb = "USB";
    public const string Bluetooth = "Bluetooth";
    public const string BluetoothLowEnergy = "BluetoothLowEnergy";
    public const string Aidb = "AIDB";
    public const string I2c = "I2C";
    public const string Spi = "SPI";
    public const string Serial = "Serial";
    public const string Iap = "IAP";
    public const string AirPlay = "AirPlay";
    public const string Spu = "SPU";
    /// <summary>
    /// Elements through ParentCollection each get a Key property further down, backed by a private
    /// cache field.
    /// </summary>
    public const string Elements = "Elements";
    public const string ElementCookie = "ElementCookie";
    public const string Type = "Type";
    public const string CollectionType = "CollectionType";
    public const string Usage = "Usage";
    public const string UsagePage = "UsagePage";
    public const string Min = "Min";
    public const string Max = "Max";
    public const string ScaledMin = "ScaledMin";
    public const string ScaledMax = "ScaledMax";
    public const string Size = "Size";
    public const string ReportSize = "ReportSize";
    public const string ReportCount = "ReportCount";
    public const string ReportId = "ReportID";
    public const string IsArray = "IsArray";
    public const string IsRelative = "IsRelative";
    public const string IsWrapping = "IsWrapping";
    public const string IsNonLinear = "IsNonLinear";
    public const string HasPreferredState = "HasPreferredState";
    public const string HasNullState = "HasNullState";
    public const string Flags = "Flags";
    public const string Unit = "Unit";
    public const string UnitExponent = "UnitExponent";
    public const string Name = "Name";
    public const string ValueLocation = "ValueLocation";
    public const string DuplicateIndex = "DuplicateIndex";
    public const string ParentCollection = "ParentCollection";
    /// <summary>
    /// ElementCookieMin through CalibrationGranularity have no cached wrapper in this class; only
    /// the plain strings exist here.
    /// </summary>
    public const string ElementCookieMin = "ElementCookieMin";
    public const string ElementCookieMax = "ElementCookieMax";
    public const string UsageMin = "UsageMin";
    public const string UsageMax = "UsageMax";
    public const string CalibrationMin = "CalibrationMin";
    public const string CalibrationMax = "CalibrationMax";
    public const string CalibrationSaturationMin = "CalibrationSaturationMin";
    public const string CalibrationSaturationMax = "CalibrationSaturationMax";
    public const string CalibrationDeadZoneMin = "CalibrationDeadZoneMin";
    public const string CalibrationDeadZoneMax = "CalibrationDeadZoneMax";
    public const string CalibrationGranularity = "CalibrationGranularity";
    /// <summary>
    /// Private backing cache for IOHIDDeviceKey, so only the getter below writes it. It starts as
    /// null, so the first read of the property creates the wrapper.
    /// </summary>
    private static CfStringRef IOHIDDeviceCache;
    public static CfStringRef IOHIDDeviceKey {
        get {
            // A null field covers the first read. The IsInvalid check replaces a wrapper that has
            // become invalid on the next read instead of returning it again. The old object is
            // simply overwritten here, with no call made on it.
            if (IOHIDDeviceCache == null || IOHIDDeviceCache.IsInvalid) {
                IOHIDDeviceCache = new CfStringRef(IOHIDDevice);
            }
            // Returns the shared instance, so two reads with no invalidation between them yield
            // the same object.
            return IOHIDDeviceCache;
        }
    }

    /// <summary>
    /// Unlike IOHIDDeviceCache, this field and the caches down to HidPowerOnDelayNsCache are
    /// public. Code outside the class can assign them, and the getter then returns the assigned
    /// object as long as it is non-null and not invalid, replacing it otherwise.
    /// </summary>
    public static CfStringRef TransportCache;
    public static CfStringRef TransportKey {
        get {
            // Same rule as IOHIDDeviceKey: build from the Transport constant when the field is
            // null or invalid, else reuse it.
            if (TransportCache == null || TransportCache.IsInvalid) {
                TransportCache = new CfStringRef(Transport);
            }
            return TransportCache;
        }
    }

    /// <summary>
    /// VendorIDKey and VendorIDSourceKey use separate caches; reading one never creates the other's
    /// wrapper.
    /// </summary>
    public static CfStringRef VendorIDCache;
    public static CfStringRef VendorIDKey {
        get {
            if (VendorIDCache == null || VendorIDCache.IsInvalid) {
                VendorIDCache = new CfStringRef(VendorID);
            }
            return VendorIDCache;
        }
    }

    public static CfStringRef VendorIDSourceCache;
    public static CfStringRef VendorIDSourceKey {
        get {
            if (VendorIDSourceCache == null || VendorIDSourceCache.IsInvalid) {
                VendorIDSourceCache = new CfStringRef(VendorIDSource);
            }
            return VendorIDSourceCache;
        }
    }

    /// <summary>
    /// ProductIDKey wraps "ProductID" and is unrelated to ProductKey's cache, even though the names
    /// overlap.
    /// </summary>
    public static CfStringRef ProductIDCache;
    public static CfStringRef ProductIDKey {
        get {
            if (ProductIDCache == null || ProductIDCache.IsInvalid) {
                ProductIDCache = new CfStringRef(ProductID);
            }
            return ProductIDCache;
        }
    }

    public static CfStringRef VersionNumberCache;
    public static CfStringRef VersionNumberKey {
        get {
            if (VersionNumberCache == null || VersionNumberCache.IsInvalid) {
                VersionNumberCache = new CfStringRef(VersionNumber);
            }
            return VersionNumberCache;
        }
    }

    public static CfStringRef ManufacturerCache;
    public static CfStringRef ManufacturerKey {
        get {
            if (ManufacturerCache == null || ManufacturerCache.IsInvalid) {
                ManufacturerCache = new CfStringRef(Manufacturer);
            }
            return ManufacturerCache;
        }
    }

    /// <summary>
    /// ProductKey wraps the shorter "Product" text; its cache is independent of ProductIDCache.
    /// </summary>
    public static CfStringRef ProductCache;
    public static CfStringRef ProductKey {
        get {
            if (ProductCache == null || ProductCache.IsInvalid) {
                ProductCache = new CfStringRef(Product);
            }
            return ProductCache;
        }
    }

    public static CfStringRef SerialNumberCache;
    public static CfStringRef SerialNumberKey {
        get {
            if (SerialNumberCache == null || SerialNumberCache.IsInvalid) {
                SerialNumberCache = new CfStringRef(SerialNumber);
            }
            return SerialNumberCache;
        }
    }

    public static CfStringRef CountryCodeCache;
    public static CfStringRef CountryCodeKey {
        get {
            if (CountryCodeCache == null || CountryCodeCache.IsInvalid) {
                CountryCodeCache = new CfStringRef(CountryCode);
            }
            return CountryCodeCache;
        }
    }

    public static CfStringRef StandardTypeCache;
    public static CfStringRef StandardTypeKey {
        get {
            if (StandardTypeCache == null || StandardTypeCache.IsInvalid) {
                StandardTypeCache = new CfStringRef(StandardType);
            }
            return StandardTypeCache;
        }
    }

    public static CfStringRef LocationIDCache;
    public static CfStringRef LocationIDKey {
        get {
            if (LocationIDCache == null || LocationIDCache.IsInvalid) {
                LocationIDCache = new CfStringRef(LocationID);
            }
            return LocationIDCache;
        }
    }

    /// <summary>
    /// The device usage, usage page and usage pairs keys each keep their own cache, so each is
    /// built on its own first read.
    /// </summary>
    public static CfStringRef DeviceUsageCache;
    public static CfStringRef DeviceUsageKey {
        get {
            if (DeviceUsageCache == null || DeviceUsageCache.IsInvalid) {
                DeviceUsageCache = new CfStringRef(DeviceUsage);
            }
            return DeviceUsageCache;
        }
    }

    public static CfStringRef DeviceUsagePageCache;
    public static CfStringRef DeviceUsagePageKey {
        get {
            if (DeviceUsagePageCache == null || DeviceUsagePageCache.IsInvalid) {
                DeviceUsagePageCache = new CfStringRef(DeviceUsagePage);
            }
            return DeviceUsagePageCache;
        }
    }

    public static CfStringRef DeviceUsagePairsCache;
    public static CfStringRef DeviceUsagePairsKey {
        get {
            if (DeviceUsagePairsCache == null || DeviceUsagePairsCache.IsInvalid) {
                DeviceUsagePairsCache = new CfStringRef(DeviceUsagePairs);
            }
            return DeviceUsagePairsCache;
        }
    }

    /// <summary>
    /// PrimaryUsageKey and PrimaryUsagePageKey are separate from the DeviceUsage keys above and
    /// from the element-level UsageKey and UsagePageKey below.
    /// </summary>
    public static CfStringRef PrimaryUsageCache;
    public static CfStringRef PrimaryUsageKey {
        get {
            if (PrimaryUsageCache == null || PrimaryUsageCache.IsInvalid) {
                PrimaryUsageCache = new CfStringRef(PrimaryUsage);
            }
            return PrimaryUsageCache;
        }
    }

    public static CfStringRef PrimaryUsagePageCache;
    public static CfStringRef PrimaryUsagePageKey {
        get {
            if (PrimaryUsagePageCache == null || PrimaryUsagePageCache.IsInvalid) {
                PrimaryUsagePageCache = new CfStringRef(PrimaryUsagePage);
            }
            return PrimaryUsagePageCache;
        }
    }

    /// <summary>
    /// Each of the three maximum report size keys has its own cache; reading one leaves the others
    /// null until they are read.
    /// </summary>
    public static CfStringRef MaxInputReportSizeCache;
    public static CfStringRef MaxInputReportSizeKey {
        get {
            if (MaxInputReportSizeCache == null || MaxInputReportSizeCache.IsInvalid) {
                MaxInputReportSizeCache = new CfStringRef(MaxInputReportSize);
            }
            return MaxInputReportSizeCache;
        }
    }

    public static CfStringRef MaxOutputReportSizeCache;
    public static CfStringRef MaxOutputReportSizeKey {
        get {
            if (MaxOutputReportSizeCache == null || MaxOutputReportSizeCache.IsInvalid) {
                MaxOutputReportSizeCache = new CfStringRef(MaxOutputReportSize);
            }
            return MaxOutputReportSizeCache;
        }
    }

    public static CfStringRef MaxFeatureReportSizeCache;
    public static CfStringRef MaxFeatureReportSizeKey {
        get {
            if (MaxFeatureReportSizeCache == null || MaxFeatureReportSizeCache.IsInvalid) {
                MaxFeatureReportSizeCache = new CfStringRef(MaxFeatureReportSize);
            }
            return MaxFeatureReportSizeCache;
        }
    }

    /// <summary>
    /// ReportIntervalKey and SampleIntervalKey are independent caches built from their own
    /// constants.
    /// </summary>
    public static CfStringRef ReportIntervalCache;
    public static CfStringRef ReportIntervalKey {
        get {
            if (ReportIntervalCache == null || ReportIntervalCache.IsInvalid) {
                ReportIntervalCache = new CfStringRef(ReportInterval);
            }
            return ReportIntervalCache;
        }
    }

    public static CfStringRef SampleIntervalCache;
    public static CfStringRef SampleIntervalKey {
        get {
            if (SampleIntervalCache == null || SampleIntervalCache.IsInvalid) {
                SampleIntervalCache = new CfStringRef(SampleInterval);
            }
            return SampleIntervalCache;
        }
    }

    public static CfStringRef ReportDescriptorCache;
    public static CfStringRef ReportDescriptorKey {
        get {
            if (ReportDescriptorCache == null || ReportDescriptorCache.IsInvalid) {
                ReportDescriptorCache = new CfStringRef(ReportDescriptor);
            }
            return ReportDescriptorCache;
        }
    }

    public static CfStringRef ResetCache;
    public static CfStringRef ResetKey {
        get {
            if (ResetCache == null || ResetCache.IsInvalid) {
                ResetCache = new CfStringRef(Reset);
            }
            return ResetCache;
        }
    }

    /// <summary>
    /// Built from the KeyboardLanguage constant on first read or after invalidation, like the other
    /// keys.
    /// </summary>
    public static CfStringRef KeyboardLanguageCache;
    public static CfStringRef KeyboardLanguageKey {
        get {
            if (KeyboardLanguageCache == null || KeyboardLanguageCache.IsInvalid) {
                KeyboardLanguageCache = new CfStringRef(KeyboardLanguage);
            }
            return KeyboardLanguageCache;
        }
    }

    /// <summary>
    /// The wrapper holds the lowercase, underscored text of AltHandlerId, not the member name.
    /// </summary>
    public static CfStringRef AltHandlerIdCache;
    public static CfStringRef AltHandlerIdKey {
        get {
            if (AltHandlerIdCache == null || AltHandlerIdCache.IsInvalid) {
                AltHandlerIdCache = new CfStringRef(AltHandlerId);
            }
            return AltHandlerIdCache;
        }
    }

    /// <summary>
    /// The wrapper holds "Built-In" with its hyphen.
    /// </summary>
    public static CfStringRef BuiltInCache;
    public static CfStringRef BuiltInKey {
        get {
            if (BuiltInCache == null || BuiltInCache.IsInvalid) {
                BuiltInCache = new CfStringRef(BuiltIn);
            }
            return BuiltInCache;
        }
    }

    public static CfStringRef DisplayIntegratedCache;
    public static CfStringRef DisplayIntegratedKey {
        get {
            if (DisplayIntegratedCache == null || DisplayIntegratedCache.IsInvalid) {
                DisplayIntegratedCache = new CfStringRef(DisplayIntegrated);
            }
            return DisplayIntegratedCache;
        }
    }

    /// <summary>
    /// ProductIdMaskKey and ProductIdArrayKey wrap the "ProductID" spelling used in their constant
    /// values, not the "ProductId" of the member names.
    /// </summary>
    public static CfStringRef ProductIdMaskCache;
    public static CfStringRef ProductIdMaskKey {
        get {
            if (ProductIdMaskCache == null || ProductIdMaskCache.IsInvalid) {
                ProductIdMaskCache = new CfStringRef(ProductIdMask);
            }
            return ProductIdMaskCache;
        }
    }

    public static CfStringRef ProductIdArrayCache;
    public static CfStringRef ProductIdArrayKey {
        get {
            if (ProductIdArrayCache == null || ProductIdArrayCache.IsInvalid) {
                ProductIdArrayCache = new CfStringRef(ProductIdArray);
            }
            return ProductIdArrayCache;
        }
    }

    /// <summary>
    /// Last of the public cache fields; from the next one on the caches are private again.
    /// </summary>
    public static CfStringRef HidPowerOnDelayNsCache;
    public static CfStringRef HidPowerOnDelayNsKey {
        get {
            if (HidPowerOnDelayNsCache == null || HidPowerOnDelayNsCache.IsInvalid) {
                HidPowerOnDelayNsCache = new CfStringRef(HidPowerOnDelayNs);
            }
            return HidPowerOnDelayNsCache;
        }
    }

    /// <summary>
    /// From here to ParentCollectionCache the caches are private, so each one is written only by
    /// its own getter.
    /// </summary>
    private static CfStringRef ElementsCache;
    public static CfStringRef ElementsKey {
        get {
            if (ElementsCache == null || ElementsCache.IsInvalid) {
                ElementsCache = new CfStringRef(Elements);
            }
            return ElementsCache;
        }
    }

    private static CfStringRef ElementCookieCache;
    public static CfStringRef ElementCookieKey {
        get {
            if (ElementCookieCache == null || ElementCookieCache.IsInvalid) {
                ElementCookieCache = new CfStringRef(ElementCookie);
            }
            return ElementCookieCache;
        }
    }

    /// <summary>
    /// Inside this class the simple name Type resolves to the string constant declared above, not
    /// to System.Type. Class members win over names imported by using System, so new
    /// CfStringRef(Type) passes the string "Type".
    /// </summary>
    private static CfStringRef TypeCache;
    public static CfStringRef TypeKey {
        get {
            if (TypeCache == null || TypeCache.IsInvalid) {
                TypeCache = new CfStringRef(Type);
            }
            return TypeCache;
        }
    }

    private static CfStringRef CollectionTypeCache;
    public static CfStringRef CollectionTypeKey {
        get {
            if (CollectionTypeCache == null || CollectionTypeCache.IsInvalid) {
                CollectionTypeCache = new CfStringRef(CollectionType);
            }
            return CollectionTypeCache;
        }
    }

    private static CfStringRef UsageCache;
    public static CfStringRef UsageKey {
        get {
            if (UsageCache == null || UsageCache.IsInvalid) {
                UsageCache = new CfStringRef(Usage);
            }
            return UsageCache;
        }
    }

    private static CfStringRef UsagePageCache;
    public static CfStringRef UsagePageKey {
        get {
            if (UsagePageCache == null || UsagePageCache.IsInvalid) {
                UsagePageCache = new CfStringRef(UsagePage);
            }
            return UsagePageCache;
        }
    }

    /// <summary>
    /// MinKey and MaxKey wrap the plain "Min" and "Max" strings; ScaledMinKey and ScaledMaxKey
    /// below are separate caches.
    /// </summary>
    private static CfStringRef MinCache;
    public static CfStringRef MinKey {
        get {
            if (MinCache == null || MinCache.IsInvalid) {
                MinCache = new CfStringRef(Min);
            }
            return MinCache;
        }
    }

    private static CfStringRef MaxCache;
    public static CfStringRef MaxKey {
        get {
            if (MaxCache == null || MaxCache.IsInvalid) {
                MaxCache = new CfStringRef(Max);
            }
            return MaxCache;
        }
    }

    private static CfStringRef ScaledMinCache;
    public static CfStringRef ScaledMinKey {
        get {
            if (ScaledMinCache == null || ScaledMinCache.IsInvalid) {
                ScaledMinCache = new CfStringRef(ScaledMin);
            }
            return ScaledMinCache;
        }
    }

    private static CfStringRef ScaledMaxCache;
    public static CfStringRef ScaledMaxKey {
        get {
            if (ScaledMaxCache == null || ScaledMaxCache.IsInvalid) {
                ScaledMaxCache = new CfStringRef(ScaledMax);
            }
            return ScaledMaxCache;
        }
    }

    /// <summary>
    /// SizeKey wraps "Size"; ReportSizeKey and ReportCountKey are separate caches with their own
    /// strings.
    /// </summary>
    private static CfStringRef SizeCache;
    public static CfStringRef SizeKey {
        get {
            if (SizeCache == null || SizeCache.IsInvalid) {
                SizeCache = new CfStringRef(Size);
            }
            return SizeCache;
        }
    }

    private static CfStringRef ReportSizeCache;
    public static CfStringRef ReportSizeKey {
        get {
            if (ReportSizeCache == null || ReportSizeCache.IsInvalid) {
                ReportSizeCache = new CfStringRef(ReportSize);
            }
            return ReportSizeCache;
        }
    }

    private static CfStringRef ReportCountCache;
    public static CfStringRef ReportCountKey {
        get {
            if (ReportCountCache == null || ReportCountCache.IsInvalid) {
                ReportCountCache = new CfStringRef(ReportCount);
            }
            return ReportCountCache;
        }
    }

    /// <summary>
    /// The constant is spelled ReportId but holds "ReportID", and that capitalised text is what
    /// gets wrapped.
    /// </summary>
    private static CfStringRef ReportIdCache;
    public static CfStringRef ReportIdKey {
        get {
            if (ReportIdCache == null || ReportIdCache.IsInvalid) {
                ReportIdCache = new CfStringRef(ReportId);
            }
            return ReportIdCache;
        }
    }

    /// <summary>
    /// The IsArray, IsRelative, IsWrapping and IsNonLinear keys are four independent caches, each
    /// built on its own first read.
    /// </summary>
    private static CfStringRef IsArrayCache;
    public static CfStringRef IsArrayKey {
        get {
            if (IsArrayCache == null || IsArrayCache.IsInvalid) {
                IsArrayCache = new CfStringRef(IsArray);
            }
            return IsArrayCache;
        }
    }

    private static CfStringRef IsRelativeCache;
    public static CfStringRef IsRelativeKey {
        get {
            if (IsRelativeCache == null || IsRelativeCache.IsInvalid) {
                IsRelativeCache = new CfStringRef(IsRelative);
            }
            return IsRelativeCache;
        }
    }

    private static CfStringRef IsWrappingCache;
    public static CfStringRef IsWrappingKey {
        get {
            if (IsWrappingCache == null || IsWrappingCache.IsInvalid) {
                IsWrappingCache = new CfStringRef(IsWrapping);
            }
            return IsWrappingCache;
        }
    }

    private static CfStringRef IsNonLinearCache;
    public static CfStringRef IsNonLinearKey {
        get {
            if (IsNonLinearCache == null || IsNonLinearCache.IsInvalid) {
                IsNonLinearCache = new CfStringRef(IsNonLinear);
            }
            return IsNonLinearCache;
        }
    }

    /// <summary>
    /// HasPreferredStateKey and HasNullStateKey each keep their own cache.
    /// </summary>
    private static CfStringRef HasPreferredStateCache;
    public static CfStringRef HasPreferredStateKey {
        get {
            if (HasPreferredStateCache == null || HasPreferredStateCache.IsInvalid) {
                HasPreferredStateCache = new CfStringRef(HasPreferredState);
            }
            return HasPreferredStateCache;
        }
    }

    private static CfStringRef HasNullStateCache;
    public static CfStringRef HasNullStateKey {
        get {
            if (HasNullStateCache == null || HasNullStateCache.IsInvalid) {
                HasNullStateCache = new CfStringRef(HasNullState);
            }
            return HasNullStateCache;
        }
    }

    /// <summary>
    /// FlagsKey wraps the string "Flags"; it is unrelated to the ElementFlags enum below apart from
    /// the name.
    /// </summary>
    private static CfStringRef FlagsCache;
    public static CfStringRef FlagsKey {
        get {
            if (FlagsCache == null || FlagsCache.IsInvalid) {
                FlagsCache = new CfStringRef(Flags);
            }
            return FlagsCache;
        }
    }

    private static CfStringRef UnitCache;
    public static CfStringRef UnitKey {
        get {
            if (UnitCache == null || UnitCache.IsInvalid) {
                UnitCache = new CfStringRef(Unit);
            }
            return UnitCache;
        }
    }

    /// <summary>
    /// UnitExponentKey and UnitKey are separate caches despite the shared prefix.
    /// </summary>
    private static CfStringRef UnitExponentCache;
    public static CfStringRef UnitExponentKey {
        get {
            if (UnitExponentCache == null || UnitExponentCache.IsInvalid) {
                UnitExponentCache = new CfStringRef(UnitExponent);
            }
            return UnitExponentCache;
        }
    }

    /// <summary>
    /// NameKey wraps the Name constant's text, built on first read or after invalidation.
    /// </summary>
    private static CfStringRef NameCache;
    public static CfStringRef NameKey {
        get {
            if (NameCache == null || NameCache.IsInvalid) {
                NameCache = new CfStringRef(Name);
            }
            return NameCache;
        }
    }

    private static CfStringRef ValueLocationCache;
    public static CfStringRef ValueLocationKey {
        get {
            if (ValueLocationCache == null || ValueLocationCache.IsInvalid) {
                ValueLocationCache = new CfStringRef(ValueLocation);
            }
            return ValueLocationCache;
        }
    }

    private static CfStringRef DuplicateIndexCache;
    public static CfStringRef DuplicateIndexKey {
        get {
            if (DuplicateIndexCache == null || DuplicateIndexCache.IsInvalid) {
                DuplicateIndexCache = new CfStringRef(DuplicateIndex);
            }
            return DuplicateIndexCache;
        }
    }

    /// <summary>
    /// Last cached key in the class; none of the constants declared after ParentCollection have a
    /// wrapper property.
    /// </summary>
    private static CfStringRef ParentCollectionCache;
    public static CfStringRef ParentCollectionKey {
        get {
            if (ParentCollectionCache == null || ParentCollectionCache.IsInvalid) {
                ParentCollectionCache = new CfStringRef(ParentCollection);
            }
            return ParentCollectionCache;
        }
    }

    /// <summary>
    /// Clear is 0, which is also default(MarkerState), so an unassigned field or a newly allocated
    /// array of this enum reads as Clear.
    /// </summary>
    public enum MarkerState {
        Clear = 0,
        Set = 1
    }

    /// <summary>
    /// Seven contiguous values from 0 to 6, so casting a member to int gives a zero-based position,
    /// and an array indexed by it needs length 7. A cast such as (StepIndex)7 still compiles and
    /// runs but matches no named member.
    /// </summary>
    public enum StepIndex {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Fifth = 4,
        Sixth = 5,
        Seventh = 6
    }

    /// <summary>
    /// Each member is one bit. For example, NonLinearMask = 1 &lt;&lt; 4 = 16 and BufferedByteMask
    /// = 1 &lt;&lt; 8 = 256. Members can be combined with bitwise OR, so ConstantMask |
    /// RelativeMask = 5. The enum has no [Flags] attribute, so ToString on a combined value
    /// prints the number, not the member names.
    /// </summary>
    public enum ElementFlags {
        ConstantMask = 1 << 0,
        VariableMask = 1 << 1,
        RelativeMask = 1 << 2,
        WrapMask = 1 << 3,
        NonLinearMask = 1 << 4,
        NoPreferredMask = 1 << 5,
        NullStateMask = 1 << 6,
        VolatileMask = 1 << 7,
        /// <summary>
        /// BufferedByteMask is the highest of the nine bits, so OR-ing every member gives 511,
        /// which is (1 &lt;&lt; 9) - 1. A test such as (value &amp; WrapMask) != 0 checks one bit
        /// regardless of the others.
        /// </summary>
        BufferedByteMask = 1 << 8
    }

    /// <summary>
    /// Off is 0 and so the default value; On is 1, so casting a state to int gives exactly 0 or 1.
    /// </summary>
    public enum SwitchState {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// The values are not contiguous: 1 to 4, then 129, 257 and 513. Do not treat them as indexes
    /// or bit flags; for example, InputAxis is 3, which equals InputMisc | InputButton. Compare them only
    /// for equality.
    /// </summary>
    public enum IOHIDElementType {
        /// <summary>
        /// The four input members occupy 1 to 4, so value &gt;= InputMisc &amp;&amp; value &lt;=
        /// InputScanCodes selects exactly those four among the listed members.
        /// </summary>
        InputMisc = 1,
        InputButton = 2,
        InputAxis = 3,
        InputScanCodes = 4,
        Output = 129,
        Feature = 257,
        Collection = 513
    }

    /// <summary>
    /// Ordered values from 0 to 3. Because the values are ascending, numeric comparison gives their
    /// order, for example Feature &gt; Output.
    /// </summary>
    public enum IOHIDReportType {
        /// <summary>
        /// Input is 0, so an unassigned IOHIDReportType field reads as Input.
        /// </summary>
        Input = 0,
        Output = 1,
        Feature = 2,
        /// <summary>
        /// Count's value, 3, equals the number of members before it. A loop from 0 while i &lt;
        /// (int)Count visits Input, Output and Feature and stops before Count itself.
        /// </summary>
        Count = 3
    }
}
