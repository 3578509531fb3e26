/*
 * Loads the brand list once from an embedded JSON resource and looks brands up by identifier. The
 * shared Default instance deserializes in its private constructor, so a missing resource or bad
 * JSON fails during type initialization. SelectedBrand caches the brand named by the Brand app
 * setting until Reload clears it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Eldatix.CD.BrandsRepository {
  public class BrandsRepository {
    private Brand _selectedBrand;
    private BrandsRepository() {
      Brands = JsonConvert.DeserializeObject<Brand[]>(GetJsonString("brands.json"));
    }
    public static BrandsRepository Default { get; } = new BrandsRepository();
    public Brand[] Brands { get; }
    [Obsolete("Use GetBrand(ConfigurationManager.AppSettings[\"Brand\"])")]
    public Brand SelectedBrand {
      get {
        if (_selectedBrand == null) {
          string brandId = ConfigurationManager.AppSettings["Brand"];
          _selectedBrand = GetBrand(brandId);
        }
        return _selectedBrand;
      }
    }

    public Brand GetBrand(string brandId) {
      Brand result = Brands
        .FirstOrDefault(x => string.Equals(x.Id, brandId, StringComparison.InvariantCultureIgnoreCase));
      if (result == null) {
        throw new BrandsException(
          $"Invalid brand '{brandId}'");
      }
      return result;
    }

    public void Reload() {
      // Only the cached selection is dropped; Brands is never reread, and the next SelectedBrand
      // read looks the setting up again.
      _selectedBrand = null;
    }

    private static string GetJsonString(string resourceName) {
      return new StreamReader(GetResourceStream(resourceName)).ReadToEnd();
    }

    private static Stream GetResourceStream(string resourceName) {
      var assembly = typeof(Brand).Assembly;
      string resource = assembly
        .GetManifestResourceNames()
        .FirstOrDefault(x => x.EndsWith(resourceName));
      if (resource != null) {
        return assembly.GetManifestResourceStream(resource);
      }
      throw new ArgumentException($"Resource {resourceName} not found");
    }
  }
}
