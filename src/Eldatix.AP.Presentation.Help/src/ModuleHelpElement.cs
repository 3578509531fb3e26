/*
 * Maps one Module entry: a required Name used as its collection key, and a nested Items collection
 * holding its help entries.
 */
using System.Configuration;

namespace Eldatix.AP.Presentation.Help
{
	public class ModuleHelpElement : ConfigurationElement 
	{
		[ConfigurationProperty("Name", IsKey = true, IsRequired = true)]		
		public string Name 	
		{			
			get { return (string)base["Name"]; }	
			set { base["Name"] = value; }		
		}
		
		[ConfigurationProperty("Items")]	
		public HelpElementCollection HelpItemsCollection 	
		{			
			get { return base["Items"] as HelpElementCollection; }	
		}
	}
}
