/*
 * Returns the shared OSX initializer as a plain object, and is hidden from editor browsing and
 * property grids.
 */
using System.ComponentModel;

namespace Rewired.Utils.Platforms.OSX
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public static class Main
    {
        public static object GetPlatformInitializer()
        {
            return Rewired.InputManagers.Initializer.GetPlatformInitializer();
        }
    }
}
