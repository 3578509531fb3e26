/*
 * Holds one module's Item entries as a basic map keyed by each entry's Id. Entries can be read by
 * position or by id, and ContainsKey checks for an id before its value is read.
 */
using System.Configuration;

namespace Eldatix.AP.Presentation.Help
{
	[ConfigurationCollection(typeof(HelpItemElement), AddItemName = "Item", CollectionType = ConfigurationElementCollectionType.BasicMap)]
	public class HelpElementCollection : ConfigurationElementCollection 
	{		
		public void Add(HelpItemElement item) 
		{			
			BaseAdd(item);		
		}	

		public override ConfigurationElementCollectionType CollectionType 
		{			
			get { return ConfigurationElementCollectionType.BasicMap; }		
		}	

		protected override ConfigurationElement CreateNewElement() 
		{			
			return new HelpItemElement();		
		}	

		protected override object GetElementKey(ConfigurationElement element) 
		{			
			return ((HelpItemElement)element).Id;		
		}		

		protected override string ElementName { get { return "Item"; } }

		public HelpItemElement this[int index] {
			get {
				return (HelpItemElement)BaseGet(index);
			}
			// Setting an index first removes any element already there, then inserts the new one
			// at the same position.
			set {
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		public new HelpItemElement this[string id] {
			get {
				return (HelpItemElement)BaseGet(id);
			}
		}

		public bool ContainsKey(string key)
		{			
			var keyFound = false;			
			// This is a linear scan with ordinal, case-sensitive == comparison over every stored
			// key.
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
