/*
 * Maps one Item entry: a required Id that serves as its collection key, and a Value holding the
 * help identifier text.
 */
using System.Configuration;

namespace Eldatix.AP.Presentation.Help
{
	public class HelpItemElement : ConfigurationElement 
	{
		[ConfigurationProperty("Id", IsKey = true, IsRequired = true)]		
		public string Id 	
		{			
			get { return (string)base["Id"]; }	
			set { base["Id"] = value; }		
		}
		
		[ConfigurationProperty("Value")]	
		public string Value
		{
			get { return (string)base["Value"]; }			
			set { base["Value"] = value; }
		}
	}
}
