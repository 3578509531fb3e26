using System;
using System.Windows;
using Elysium;
using Telerik.Windows.Controls.Windows8Palette;
using Application = System.Windows.Application;

namespace Eldatix.AP.Presentation.Skins
{
    using global::WELTEDEX.Presentation.UI.Utility.SkinManifests;

    /// <summary>
    /// Represents a window which is fully skinnable by the application.
    /// </summary>
    public class ThemedWindow : Elysium.Controls.Window
    {
        /// <summary>Identifies the IsTitleVisible dependency property.</summary>
        public static readonly DependencyProperty IsTitleVisibleProperty =
            DependencyProperty.Register("IsTitleVisible", typeof(bool), typeof(ThemedWindow), new PropertyMetadata(true));

        /// <summary>
        ///  Gets or sets a value that indicates whether the title row is visible.
        /// </summary>
        public bool IsTitleVisible
        {
            get { return (bool)GetValue(IsTitleVisibleProperty); }
            set { SetValue(IsTitleVisibleProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance fo the <see cref="ThemedWindow"/> class.
        /// </summary>
        public ThemedWindow()
        {
            // TryFindResource returns null instead of throwing when the key is absent, which
            // selects the unskinned style.
            var newSkinListener = TryFindResource("WindowSkinned");

            if (newSkinListener != null)
            {
                Style = (Style)newSkinListener;
                InitializeMetroThemeColors();
            }
            else
            {
                var defaultStyle = TryFindResource("MetroWindowStyle");
                Style = (Style)defaultStyle;
            }
        }

        /// <summary>
        /// Applies a skin to a running .Net application.
        /// </summary>
        /// <param name="brandName">Brand name. The default skin is used if no skin exists for it.</param>
        /// <param name="application">Provides access to the application.</param>
        public static void ApplySkin(string brandName, Application application = null)
        {
            application = application ?? Application.Current;
            var provider = SkinProviderFactory.Create();

            SkinManifest skinManifest = null;
            try
            {
                skinManifest = provider.GetSkinManifest(brandName);
            }
            catch (SkinManifestNotFoundException)
            {
                // default is loaded as a fallback, assume it is a valid skin
                skinManifest = provider.GetSkinManifest("Default");
            }

            var skinStyle = new ResourceDictionary
            {
                Source = new Uri(@"pack://application:,,," + skinManifest.ResourcePath, UriKind.Absolute),
            };

            // Later merged dictionaries win key lookups, so inserting at index 0 gives the skin
            // the lowest priority among merged dictionaries, and anything added later through
            // LoadResource overrides it.
            application.Resources.MergedDictionaries.Insert(0, skinStyle);
        }

        /// <summary>
        /// Loads a resource out of the provided URI.
        /// </summary>
        /// <param name="resourceUri">The Uri containing the resource that will be applied to the running application.</param>
        public static void LoadResource(Uri resourceUri)
        {
            var resource = new ResourceDictionary { Source = resourceUri };
            // Appended last, so its keys override skin entries with the same key.
            Application.Current.Resources.MergedDictionaries.Add(resource);
        }

        private void InitializeMetroThemeColors()
        {
            // FindResource throws when a key is missing and the casts fail for non-solid brushes,
            // so a skin that defines the window style must also define all six keys as
            // SolidColorBrush.
            var accent = (System.Windows.Media.SolidColorBrush)FindResource("SkinAccentBrush");
            var strong = (System.Windows.Media.SolidColorBrush)FindResource("SkinStrongBrush");
            var main = (System.Windows.Media.SolidColorBrush)FindResource("SkinMainBrush");
            var marker = (System.Windows.Media.SolidColorBrush)FindResource("SkinMarkerBrush");
            var validation = (System.Windows.Media.SolidColorBrush)FindResource("SkinValidationBrush");
            var basic = (System.Windows.Media.SolidColorBrush)FindResource("SkinBasicBrush");
            Palette.AccentColor = accent.Color;
            Palette.MarkerColor = marker.Color;
            Palette.StrongColor = strong.Color;
            Palette.MainColor = main.Color;
            Palette.ValidationColor = validation.Color;
            Palette.BasicColor = basic.Color;
            Palette.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
            Palette.FontFamilyStrong = new System.Windows.Media.FontFamily("Segoe UI Semibold");
            Palette.FontSizeXS = 11;
            Palette.FontSizeS = 12;
            Palette.FontSize = 13.333;
            Palette.FontSizeL = 14;
            Palette.FontSizeXL = 16;
            Palette.FontSizeXXL = 24;
            Palette.FontSizeXXXL = 32;

            // Applies to the whole application, not only this window.
            Manager.Apply(Application.Current, Theme.Light, accent, main);
        }
    }
}
