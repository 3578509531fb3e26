/*
 * Writes the server URL into the integration settings XML as the Value attribute of a Parameter
 * element whose Name is BaseEndpoint, under an IntegrationSettings element. An existing file is
 * loaded and edited in place, preserving other parameters. Otherwise a new document holding only
 * that parameter is created. The path comes from
 * GlobalConfiguration.GetIntegrationSettingFilename, the same file RunModuleUninstallScriptStep
 * deletes.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SaveIntegrationSettingsStep : InstallerStep
    {
        /// <summary>
        /// These element and attribute names define the file format; renaming any of them stops
        /// existing files from matching the lookup in UpdateIntegrationSettings.
        /// </summary>
        private const string Parameter = "Parameter";
        private const string Name = "Name";
        private const string Value = "Value";
        private const string BaseEndpoint = "BaseEndpoint";
        private const string IntegrationSettings = "IntegrationSettings";

        public SaveIntegrationSettingsStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.UpdatingConfiguration);
            SaveIntegrationSettings();
        }

        private void SaveIntegrationSettings()
        {
            var integrationSettingsFile = GlobalConfiguration.GetIntegrationSettingFilename();

            if (File.Exists(integrationSettingsFile))
            {
                UpdateIntegrationSettings(integrationSettingsFile);
            }
            else
            {
                CreateIntegrationSettings(integrationSettingsFile);
            }
        }

        private void UpdateIntegrationSettings(string integrationSettingsFile)
        {
            var sectionExists = false;

            var sourceDocument = XDocument.Load(integrationSettingsFile);
            // On an XDocument, Elements() yields only the root element, so only the root is
            // examined.
            var configurationSection = sourceDocument.Elements().SingleOrDefault(x => x.Name == IntegrationSettings);

            if (configurationSection == null)
            {
                configurationSection = new XElement(IntegrationSettings);
                sourceDocument.AddFirst(configurationSection);
            }

            foreach (var element in configurationSection.Elements(Parameter))
            {
                // Only the first Parameter named BaseEndpoint is updated; any later duplicates are
                // left as they are.
                if (element.HasAttributes && (element.Attribute(Name).Value == BaseEndpoint))
                {
                    // The ServerUrl object is stored as its string form.
                    element.Attribute(Value).SetValue(Context.GlobalConfiguration.InstallerSettings.ServerUrl);
                    sectionExists = true;
                    break;
                }
            }

            // A new endpoint parameter is appended only when no existing one matched, so repeated
            // runs do not add duplicates.
            if (!sectionExists)
            {
                configurationSection.Add(CreateEndpointParameter());
            }

            sourceDocument.Save(integrationSettingsFile);
        }

        private void CreateIntegrationSettings(string integrationSettingsFile)
        {
            var document = new XDocument();
            var configurationSection = new XElement(IntegrationSettings);
            document.Add(configurationSection);
            configurationSection.Add(CreateEndpointParameter());
            document.Save(integrationSettingsFile);
        }

        /// <summary>
        /// Builds a Parameter element with Name="BaseEndpoint" and Value set to the current server
        /// URL.
        /// </summary>
        private XElement CreateEndpointParameter()
        {
            var element = new XElement(Parameter);
            element.Add(new XAttribute(Name, BaseEndpoint));
            element.Add(new XAttribute(Value, Context.GlobalConfiguration.InstallerSettings.ServerUrl));
            return element;
        }
    }
}
