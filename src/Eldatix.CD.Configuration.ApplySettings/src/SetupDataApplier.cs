/*
 * Reads the setup data JSON once, then builds the module list from the setup file's directory and
 * the optional module folder. For each module it picks the profile named by the setup data's
 * "profile" value, falling back to "Default". It resolves bracketed variables in that profile
 * against the whole setup data and writes the result as the module's settings file. Warnings and
 * errors from every module collect in the one shared Context, and Apply returns its result.
 * SetupData has to be loaded before any module is processed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
namespace Eldatix.CD.Configuration.ApplySettings
{
  public sealed class SetupDataApplier
  {
    private FileInfo SetupDataFile { get; }
    private DirectoryInfo ModuleFolder { get; }
    private CDEnvironmentSkeleton EnvironmentSkeleton { get; set; }
    private VariableResolver VariableResolver { get; }
    private JObject SetupData { get; set; }
    private CDConfigurationContext Context { get; } = new CDConfigurationContext();
    private JsonSerializer Serializer { get; } = new JsonSerializer()
    {
      ContractResolver = new CamelCasePropertyNamesContractResolver()
    };

    public SetupDataApplier(FileInfo setupDataFile, DirectoryInfo moduleFolder)
    {
      if (setupDataFile == null)
        throw new ArgumentNullException(nameof(setupDataFile));

      SetupDataFile = setupDataFile;
      ModuleFolder = moduleFolder;
      VariableResolver = new VariableResolver(Context);
    }

    public CDConfigurationResult Apply()
    {
      using (var reader = SetupDataFile.OpenText())
      using (var jsonReader = new JsonTextReader(reader))
      {
        SetupData = JObject.Load(jsonReader);
      }

      Debug.Assert(SetupDataFile.Directory != null, "SetupDataFile.Directory != null");
      EnvironmentSkeleton = new CDEnvironmentSkeleton(SetupDataFile.Directory, ModuleFolder);

      foreach (var module in EnvironmentSkeleton.Modules)
      {
        Apply(module);
      }

      return Context.ToResult();
    }

    private void Apply(CDModuleSkeleton module)
    {
      // If the setup data has no "profile" property, profileName is null and the "Default" profile
      // is used directly.
      var profileName = SetupData.Value<string>("profile");
      var profile = profileName != null ? module.GetProfile(profileName) : null;

      if (profile == null || !profile.Exists)
      {
        profile = module.GetProfile("Default");
      }

      // When neither profile exists, only a warning is recorded and the module's settings file is
      // left as it is.
      if (!profile.Exists)
      {
        Context.Warnings.Add($"SetupData profile '{profileName}' neither " +
          $"'{"Default"}' profile exists for " +
          $"module '{module.Location}'.");

        return;
      }

      using (var reader = profile.OpenText())
      using (var jsonReader = new JsonTextReader(reader))
      {
        var profileJson = JObject.Load(jsonReader);
        // Resolution works on a clone, so profileJson stays unchanged; references that select
        // nothing are added to Context.Errors.
        var settingsJson = VariableResolver.ResolveVariablesFrom(profileJson, SetupData);

        // CreateText overwrites any existing settings file.
        using (var writer = module.SettingsFile.CreateText())
        using (var jsonWriter = new JsonTextWriter(writer))
        {
          settingsJson.WriteTo(jsonWriter);
        }
      }
    }
  }
}
