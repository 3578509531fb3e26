/*
 * Loads an icon embedded as a manifest resource in this assembly and sets it on a window, matching
 * the resource name by suffix, ignoring case.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WELTEDEX.Presentation.UI.Utility
{
	public static class BrandsExtensions
	{
		public static void SetIcon(this Window window, string icon)
		{
			window.Icon = GetIcon(icon);
		}

		public static BitmapSource GetIcon(string icon)
		{
			var currentAssembly = typeof (BrandsExtensions).Assembly;
			// Single throws unless exactly one resource name ends with the given text, so a suffix
			// shared by two resources fails as well.
			var iconFile = currentAssembly.GetManifestResourceNames().Single(x=>x.EndsWith(icon,System.StringComparison.InvariantCultureIgnoreCase));
			using(var imageStream = currentAssembly.GetManifestResourceStream(iconFile))
			{
				// OnLoad decodes the whole image now, so it stays usable after the stream is
				// disposed.
				return BitmapFrame.Create(imageStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
			}
		}
	}
}
