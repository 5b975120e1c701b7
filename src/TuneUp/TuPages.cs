/*
 * Page file names for the TuneUp flow. gratitude and vision both name the same page.
 */
namespace TuneUp
{
    public static class TuPages
    {
        public const string hopo = "hooponopono.html";
        public const string yes = "yes-wheel.html";
        public const string focus = "focus-wheel.html";
        public const string gratitude = "appreciation.html";
        public const string vision = "appreciation.html";
        public const string done = "index.html";
    }
}
