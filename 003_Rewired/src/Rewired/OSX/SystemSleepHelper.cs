/*
 * Keeps a macOS machine awake while controller input keeps arriving. Callers report input with
 * HadInput and call Update repeatedly; Update takes one of two paths, fixed once per process by
 * the OS version read in the static constructor. On 10.7 and later it holds an IOKit power
 * assertion from input until 30 seconds pass without more input, then releases it. On older
 * versions it calls UpdateSystemActivity at most once every 30 seconds while input is newer than
 * the last update. Dispose or the finalizer releases any held assertion and makes every later call
 * a no-op.
 */
using System;
using System.Runtime.InteropServices;

namespace Rewired.OSX
{
    public class SystemSleepHelper : IDisposable
    {
        const string kIOKitLibName = "/System/Library/Frameworks/IOKit.framework/IOKit";
        const string kOSServicesLibName = "/System/Library/Frameworks/CoreServices.framework/Frameworks/OSServices.framework/OSServices";
        const uint kIOPMAssertionTimeoutActionRelease = 0;
        const uint kIOPMAssertionTimeoutActionLog = 255;

        [DllImport(kOSServicesLibName, EntryPoint = "UpdateSystemActivity", CallingConvention = CallingConvention.Cdecl)]
        [CustomObfuscation(rename = false)]
        static extern Int16 UpdateSystemActivity(byte OverallAct);

        [DllImport(kIOKitLibName, EntryPoint = "IOPMAssertionRelease", CallingConvention = CallingConvention.Cdecl)]
        [CustomObfuscation(rename = false)]
        static extern IntPtr IOPMAssertionRelease(uint AssertionID);

        [DllImport(kIOKitLibName, EntryPoint = "IOPMAssertionCreateWithDescription", CallingConvention = CallingConvention.Cdecl)]
        [CustomObfuscation(rename = false)]
        static extern IntPtr IOPMAssertionCreateWithDescription(IntPtr AssertionType, IntPtr Name, IntPtr Details, IntPtr HumanReadableReason, IntPtr LocalizationBundlePath, double Timeout, IntPtr TimeoutAction, out uint AssertionID);

        private enum AssertionLevel : byte
        {
            Unspecified = 0,
            Low = 1,
            Normal = 2,
            High = 3,
            Critical = 4
        }

        /// <summary>
        /// Results of both the create and release calls are compared against zero, so any non-zero
        /// return counts as failure.
        /// </summary>
        static IntPtr kIOReturnSuccess = IntPtr.Zero;

        private static readonly CfStringRef _noSleepAssertionName = new CfStringRef("Controller Input");
        /// <summary>
        /// Stays null when assertions are unsupported, which matters only on the assertion path,
        /// and that path runs only when _assertionSleepSupported is true.
        /// </summary>
        private static readonly CfStringRef _noSleepAssertionType;
        private static readonly bool _assertionSleepSupported;


        private double _lastInputHeardTime = 0.0;
        private double _lastSystemActivityUpdateTime = 0.0;
        private bool _noSleepAssertionEnabled;
        private uint _sleepDisableAssertionID;

        private bool _isDisposed;

        static SystemSleepHelper()
        {
            Version version = Environment.OSVersion.Version;
            // For example, 10.6 gives false, while 10.7 and 11.0 give true.
            _assertionSleepSupported = (version.Major > 10 || (version.Major == 10 && version.Minor >= 7));
            if (_assertionSleepSupported)
                _noSleepAssertionType = new CfStringRef("PreventUserIdleDisplaySleep");

        }

        public void HadInput()
        {
            if (_isDisposed) return;
            // Times come from a shared stopwatch in seconds, the same clock that Update compares
            // against.
            _lastInputHeardTime = Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds;
        }

        public void Update()
        {
            if (_isDisposed) return;
            if (_assertionSleepSupported)
            {
                UpdateAssertionSleepSupported();
            }
            else
            {
                UpdateAssertionSleepUnsupported();
            }
        }



        private void UpdateAssertionSleepUnsupported()
        {
            double currentTime = Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds;
            // Example: with input at 95s, the last update at 50s and now at 100s, 95 > 50 and 50
            // >= 30, so activity is reported and the last update becomes 100. Further input before
            // 130s waits until then.
            if (_lastInputHeardTime > _lastSystemActivityUpdateTime && (currentTime - _lastSystemActivityUpdateTime) >= 30)
            {
                UpdateSystemActivity(0);
                _lastSystemActivityUpdateTime = currentTime;
            }
        }

        private void UpdateAssertionSleepSupported()
        {
            if (_noSleepAssertionEnabled)
            {
                // New input keeps pushing this deadline back, so the assertion is held until 30
                // seconds of silence.
                if ((Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds - _lastInputHeardTime) >= 30)
                    ReleaseNoSleepAssertion();
            }
            else
            {
                // After a release, _lastSystemActivityUpdateTime holds the release time, so input
                // heard before the release cannot recreate the assertion at once. For example,
                // input at 10s and release at 40s set it to 40, and the next input at 45s creates
                // a new assertion.
                if (_lastInputHeardTime > _lastSystemActivityUpdateTime)
                {
                    CreateNoSleepAssertion();
                }
            }
        }

        // Creates the power management assertion used to prevent the display from sleeping.
        private void CreateNoSleepAssertion()
        {
            if (_noSleepAssertionEnabled)
                return;

            IntPtr success = IOPMAssertionCreateWithDescription(
                    (IntPtr)_noSleepAssertionType,
                    (IntPtr)_noSleepAssertionName,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    0,
                    IntPtr.Zero,
                    out _sleepDisableAssertionID);

            // A failed call leaves the flag false, so the next Update with newer input tries
            // again.
            _noSleepAssertionEnabled = success == kIOReturnSuccess;
        }

        // Releases the "no sleep" assertion.
        private void ReleaseNoSleepAssertion()
        {
            if (!_noSleepAssertionEnabled)
                return;

            IntPtr success = IOPMAssertionRelease(_sleepDisableAssertionID);
            // On failure the flag stays true and the ID is kept, so a later Update or Dispose
            // retries the release.
            if (success == kIOReturnSuccess)
            {
                _noSleepAssertionEnabled = false;
                _lastSystemActivityUpdateTime = Rewired.Utils.Classes.Utility.Stopwatch.Global.elapsedSeconds;
                _sleepDisableAssertionID = 0;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            // The assertion is a system resource: it is released on Dispose and in the finalizer alike.
            if (_assertionSleepSupported)
            {
                ReleaseNoSleepAssertion();
            }

            _isDisposed = true;
        }

        ~SystemSleepHelper()
        {
            Dispose(false);
        }
    }
}
