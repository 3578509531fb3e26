// Stand-in for the Elysium WPF theme library (not the real library).
namespace Elysium
{
    using System.Windows;
    using System.Windows.Media;

    public enum Theme
    {
        Dark,
        Light,
    }

    public static class AccentBrushes
    {
        public static SolidColorBrush Blue { get; } = new SolidColorBrush(Color.FromRgb(0x01, 0x7B, 0xCD));
    }

    public static class Manager
    {
        /// <summary>Puts the theme's brushes into the application's resources.</summary>
        public static void Apply(Application application, Theme theme, SolidColorBrush accentBrush, SolidColorBrush contrastBrush)
        {
            application.Resources["AccentBrush"] = accentBrush;
            application.Resources["ContrastBrush"] = contrastBrush;
            application.Resources["BackgroundBrush"] = theme == Theme.Light ? Brushes.White : Brushes.Black;
            application.Resources["ForegroundBrush"] = theme == Theme.Light ? Brushes.Black : Brushes.White;
        }
    }
}

namespace Elysium.Controls
{
    public class Window : System.Windows.Window
    {
    }
}
