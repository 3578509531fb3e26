/*
 * Holds the help section's Module entries as a basic map keyed by Name. HelpIdMap looks modules up
 * by name through the string indexer.
 */
using System.Configuration;

namespace Eldatix.AP.Presentation.Help
{
    [ConfigurationCollection(typeof(ModuleHelpElement), AddItemName = "Module", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ModuleHelpElementCollection : ConfigurationElementCollection 
	{
        public void Add(ModuleHelpElement category) 
		{			
			BaseAdd(category);		
		}	

		protected override ConfigurationElement CreateNewElement() 
		{			
			return new ModuleHelpElement();		
		}	

		protected override object GetElementKey(ConfigurationElement element) 
		{			
			return ((ModuleHelpElement)element).Name;		
		}		

		public ModuleHelpElement this[int index] {
			get {
				return (ModuleHelpElement)BaseGet(index);
			}
			// Replacing by index removes any existing element at that position before inserting
			// the new one there.
			set {
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

        public new ModuleHelpElement this[string id] {
			get {
				// Returns null when no module has this name, rather than throwing.
				return (ModuleHelpElement)BaseGet(id);
			}
		}

		/// <summary>
		/// Lets callers check a name before indexing. Comparison is ordinal and case-sensitive over
		/// every key.
		/// </summary>
		public bool ContainsKey(string key)
		{			
			var keyFound = false;			
			foreach (string k in BaseGetAllKeys()) {				
				if (k == key) {					
					keyFound = true;					
					break;				
				}			
			}			

			return keyFound;		
		}	
	}
}
