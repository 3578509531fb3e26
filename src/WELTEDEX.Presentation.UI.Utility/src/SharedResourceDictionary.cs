/*
 * Loads each resource dictionary source once per process. The first instance given a URI loads it
 * and registers itself in a static cache. Later instances with the same URI merge that cached
 * dictionary instead, so they all share the same resource objects. In the designer, nothing is
 * cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace WELTEDEX.Presentation.UI.Utility
{
	public class SharedResourceDictionary : ResourceDictionary
	{
		static SharedResourceDictionary()
		{
			sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
			// Read once, when the type is first used, from the default value of the design-mode
			// property.
			isInDesignerMode = (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
		}

		private static Dictionary<Uri, ResourceDictionary> sharedDictionaries;

		public static Dictionary<Uri, ResourceDictionary> SharedDictionaries
		{
			get { return SharedResourceDictionary.sharedDictionaries; }
		}

		private static bool isInDesignerMode;

		private Uri sourceUri;
		public new Uri Source
		{
			get { return this.sourceUri; }
			set
			{
				this.sourceUri = value;
				// A null URI makes ContainsKey throw ArgumentNullException.
				if (!SharedDictionaries.ContainsKey(value) || isInDesignerMode)
				{
					base.Source = value;
					if (!isInDesignerMode)
						SharedDictionaries.Add(value, this);
				}
				else
				{
					this.MergedDictionaries.Add(SharedDictionaries[value]);
				}
			}
		}
	}
}
