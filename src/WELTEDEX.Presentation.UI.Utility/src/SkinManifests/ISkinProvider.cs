/*
 * Contract for listing the brand skin manifests and finding one by brand name.
 */
using System.Collections.Generic;

namespace WELTEDEX.Presentation.UI.Utility.SkinManifests
{
	public interface ISkinProvider
	{
		IEnumerable<SkinManifest> GetSkinManifests();
		SkinManifest GetSkinManifest(string brandName);
	}
}
