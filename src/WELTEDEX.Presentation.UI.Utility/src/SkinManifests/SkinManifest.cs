/*
 * A brand's name together with its resource path and logo component path, filled from manifest
 * JSON.
 */
namespace WELTEDEX.Presentation.UI.Utility.SkinManifests
{
	public class SkinManifest
	{
		public string BrandName { get; set; }
		public string ResourcePath { get; set; }
		public string LogoResourcePath { get; set; }
	}
}
