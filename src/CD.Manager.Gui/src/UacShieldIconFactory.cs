namespace Eldatix.CD.Manager.Gui
{
    using System.Drawing;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// The Windows shield icon shown on buttons whose action needs administrator rights.
    /// </summary>
    internal static class UacShieldIconFactory
    {
        public static BitmapSource GetUacShieldIcon()
        {
            using (var icon = new Icon(SystemIcons.Shield, 16, 16))
            {
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}
