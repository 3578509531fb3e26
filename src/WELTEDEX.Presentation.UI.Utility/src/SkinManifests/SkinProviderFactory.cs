/*
 * Creates a new SkinProvider on each call, exposing the internal class only as ISkinProvider.
 */
using Newtonsoft.Json;

namespace WELTEDEX.Presentation.UI.Utility.SkinManifests
{
	public class SkinProviderFactory
	{
		public static ISkinProvider Create()
		{
			return new SkinProvider();
		}
	}
}
