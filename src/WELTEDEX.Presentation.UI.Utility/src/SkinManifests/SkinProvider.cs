/*
 * Reads the skin manifests embedded in this assembly. Each resource whose name ends with
 * "Skin.manifest" is deserialized from JSON into a SkinManifest. GetSkinManifests yields them
 * lazily and opens each stream only as enumeration reaches it. GetSkinManifest parses them in
 * resource order and returns the first whose brand matches, ignoring case; if none matches, it
 * throws SkinManifestNotFoundException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace WELTEDEX.Presentation.UI.Utility.SkinManifests
{
	class SkinProvider : ISkinProvider
	{
		public IEnumerable<SkinManifest> GetSkinManifests()
		{
			var currentAssembly = GetType().Assembly;
			// This suffix test is case-sensitive, unlike the brand name comparison.
			var skinmManifestFiles = currentAssembly.GetManifestResourceNames().Where(x => x.EndsWith("Skin.manifest"));

			foreach (var skinmManifestFile in skinmManifestFiles)
			{
				using (var skinmManifestStream = currentAssembly.GetManifestResourceStream(skinmManifestFile))
				using (var stringReader = new StreamReader(skinmManifestStream))
				using (var jsonReader = new JsonTextReader(stringReader))
				{
					JsonSerializer serializer = new JsonSerializer();
					yield return serializer.Deserialize<SkinManifest>(jsonReader);
				}
			}
		}

		public SkinManifest GetSkinManifest(string brandName)
		{
			var currentAssembly = GetType().Assembly;
			var skinmManifestFiles = currentAssembly.GetManifestResourceNames().Where(x => x.EndsWith("Skin.manifest"));

			foreach (var skinmManifestFile in skinmManifestFiles)
			{
				using (var skinmManifestStream = currentAssembly.GetManifestResourceStream(skinmManifestFile))
				using (var stringReader = new StreamReader(skinmManifestStream))
				using (var jsonReader = new JsonTextReader(stringReader))
				{
					JsonSerializer serializer = new JsonSerializer();
					var skinManifest = serializer.Deserialize<SkinManifest>(jsonReader);
					// A manifest without BrandName throws NullReferenceException here. A null
					// brandName never matches, so it ends in SkinManifestNotFoundException.
					if (skinManifest.BrandName.Equals(brandName, System.StringComparison.InvariantCultureIgnoreCase))
					{
						// Returning from inside the using blocks still disposes the reader and the
						// stream.
						return skinManifest;
					}
				}
			}

			throw new SkinManifestNotFoundException("Brand " + brandName + " is not supported.");
		}
	}
}
