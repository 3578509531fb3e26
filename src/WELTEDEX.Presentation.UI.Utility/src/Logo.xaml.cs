/*
 * Shows the logo of the brand named by Brand. The name is looked up among the skin manifests, the
 * component at the manifest's logo path is loaded, and it replaces whatever LogoContainer held.
 * IsContrast is copied onto the logo only at load time, so a later change reaches the logo only
 * through a new load.
 */
using WELTEDEX.Presentation.UI.Utility.Logos;
using WELTEDEX.Presentation.UI.Utility.SkinManifests;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WELTEDEX.Presentation.UI.Utility
{
	/// <summary>
	/// Interaction logic for Logo.xaml
	/// </summary>
	public partial class Logo : UserControl
	{
		/// <summary>
		/// The default "BrameNia" never raises LogoChanged, so EndInit loads the logo too.
		/// </summary>
		public static readonly DependencyProperty BrandProperty = DependencyProperty.Register("Brand", typeof(string), typeof(Logo), new PropertyMetadata("BrameNia", new PropertyChangedCallback(LogoChanged)));

		private static void LogoChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var newValue = dependencyPropertyChangedEventArgs.NewValue as string;

			LoadBrandLogo(dependencyObject as Logo, newValue);
		}

		public string Brand
		{
			get { return (string)GetValue(BrandProperty); }
			set { SetValue(BrandProperty, value); }
		}

		public bool IsContrast { get; set; }

		public Logo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// By now XAML has set every property, so this load sees the final IsContrast even if
		/// markup set Brand first. A non-default Brand in markup already loaded once through
		/// LogoChanged, and this second load replaces that logo.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();

			LoadBrandLogo(this, this.Brand);
		}

		private static void LoadBrandLogo(Logo parentControl, string brandName)
		{
			try
			{
				var skinProvider = SkinProviderFactory.Create();
				var skinManifest = skinProvider.GetSkinManifest(brandName);

				// If the component is not a LogoUserControl, the container is still cleared and
				// ends up empty.
				var logoControl = Application.LoadComponent(new Uri(skinManifest.LogoResourcePath, UriKind.RelativeOrAbsolute)) as LogoUserControl;
				parentControl.LogoContainer.Children.Clear();
				if (logoControl != null)
				{
					logoControl.IsContrast = parentControl.IsContrast;
					parentControl.LogoContainer.Children.Add(logoControl);
				}
			}
			catch (SkinManifestNotFoundException)
			{
				parentControl.LogoContainer.Children.Clear();
			}
		}
	}
}
