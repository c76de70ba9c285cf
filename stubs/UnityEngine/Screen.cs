// Stand-in for the Unity engine (UnityEngine): the screen size, a setting (a 1080x1920 phone by default).
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}
