/*
 * Exposes the Linux platform initializer through an editor-hidden entry point that returns the
 * shared Initializer instance.
 */
using System.ComponentModel;

namespace Rewired.Utils.Platforms.Linux {
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public static class Main {
        public static object GetPlatformInitializer() {
            return Rewired.InputManagers.Initializer.GetPlatformInitializer();
        }
    }
}
