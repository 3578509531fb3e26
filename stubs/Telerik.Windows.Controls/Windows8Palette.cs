// Stand-in for Telerik UI for WPF's Windows 8 palette (not the real library): the colours and
// fonts the themed controls read.
namespace Telerik.Windows.Controls.Windows8Palette
{
    using System.Windows.Media;

    public static class Palette
    {
        public static Color AccentColor { get; set; }

        public static Color MarkerColor { get; set; }

        public static Color StrongColor { get; set; }

        public static Color MainColor { get; set; }

        public static Color ValidationColor { get; set; }

        public static Color BasicColor { get; set; }

        public static FontFamily FontFamily { get; set; }

        public static FontFamily FontFamilyStrong { get; set; }

        public static double FontSizeXS { get; set; }

        public static double FontSizeS { get; set; }

        public static double FontSize { get; set; }

        public static double FontSizeL { get; set; }

        public static double FontSizeXL { get; set; }

        public static double FontSizeXXL { get; set; }

        public static double FontSizeXXXL { get; set; }
    }
}
