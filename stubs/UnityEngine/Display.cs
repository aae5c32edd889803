// Stand-in for the Unity engine (assembly UnityEngine): the screen, quality settings and cursor of a display that
// shows nothing; each keeps the values set on it.
namespace UnityEngine {
    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen {
        public static Resolution currentResolution { get; private set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width { get { return currentResolution.width; } }
        public static int height { get { return currentResolution.height; } }
        public static bool fullScreen { get; private set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
            currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor {
        public static bool visible { get; set; } = true;
    }
}
