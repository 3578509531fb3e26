/*
 * Reads the HelpDefinition section from the application configuration and returns an empty section
 * when none exists. The section exposes its modules keyed by name.
 */
using System.Configuration;

namespace Eldatix.AP.Presentation.Help
{
	public class HelpConfigurationSection : ConfigurationSection 
	{

		private static string helpDefinitionConfigurationSection = "HelpDefinition";
		
		public static HelpConfigurationSection GetConfig()
		{
			return (HelpConfigurationSection)ConfigurationManager.GetSection(helpDefinitionConfigurationSection) ?? new HelpConfigurationSection();
		}	

		[ConfigurationProperty("Modules")]
		public ModuleHelpElementCollection ModuleCollection
		{
			get {return base["Modules"] as ModuleHelpElementCollection;}
		}

	}
}
