// Stand-in for UnityEngine.Screen (Unity engine): a fixed landscape screen whose size the host may set.
namespace UnityEngine
{
    /// <summary>
    /// The screen: 1280x720 at 96 dpi, landscape, until the host calls <see cref="SetResolution"/>.
    /// Nothing is drawn; the size matters to the camera's screen/world conversions.
    /// </summary>
    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static float dpi
        {
            get { return 96f; }
        }

        public static ScreenOrientation orientation
        {
            get { return ScreenOrientation.LandscapeLeft; }
        }

        /// <summary>Kept as set; there is no display to dim.</summary>
        public static int sleepTimeout { get; set; }

        /// <summary>Sets the screen size in pixels (the host calls it; fullscreen is ignored).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
