/*
 * Holds help identifiers as public static strings that start empty and are filled from
 * configuration. The HelpDefinition section is read once, when the class is first used.
 * LoadHelpConfig must then be called to copy values from the ApplicationPlatform, Adveon and
 * Administration modules into the fields. Each loaded field takes the Value of the entry whose Id
 * equals the field's name, or becomes empty when that entry is absent. Calling LoadHelpConfig
 * again reassigns every loaded field from the same cached section.
 */
namespace Eldatix.AP.Presentation.Help
{
	public static class HelpIdMap
	{
		/// <summary>
		/// This is filled from the ApplicationPlatform module by LoadApplicationHelpConfig.
		/// </summary>
		public static string AP = string.Empty;		
		/// <summary>
		/// This is filled from the Administration module, together with the Common ids below that
		/// LoadAdministrationHelpConfig assigns.
		/// </summary>
		public static string AP_Administration = string.Empty;		
		/// <summary>
		/// This field and the administration ids down to AP_Administration_TL_Backup are read from
		/// the Adveon module, not from Administration.
		/// </summary>
		public static string AP_Administration_Tl = string.Empty;
		public static string AP_Administration_TL_General_Settings = string.Empty;
		public static string AP_Administration_TL_User_Settings = string.Empty;
		public static string AP_Administration_TL_Gateways = string.Empty;
		public static string AP_Administration_TL_Catalogs = string.Empty;
		public static string AP_Administration_TL_Catalogs_Catalog_Information = string.Empty;
		public static string AP_Administration_TL_Catalogs_Catalog_Information_Online = string.Empty;
        public static string AP_Administration_TL_Catalogs_Add_New_Catalog = string.Empty;
		public static string AP_Administration_TL_Catalogs_Add_New_Catalog_Disclaimer = string.Empty;
        public static string AP_Administration_TL_Catalogs_Add_New_Catalog_Select_File_To_Import = string.Empty;
		public static string AP_Administration_TL_Catalogs_Manage_Assortment = string.Empty;
		public static string AP_Administration_TL_Catalogs_Delete = string.Empty;
		public static string AP_Administration_TL_Catalogs_Synchro_Cancel = string.Empty;
		public static string AP_Administration_TL_Backup = string.Empty;
		
		public static string AP_Administration_Common = string.Empty;
		public static string AP_Administration_Common_SaveLogFiles = string.Empty;
		public static string AP_Administration_Common_Localization = string.Empty;
		public static string AP_Administration_Common_Printing_Settings = string.Empty;
		public static string AP_Administration_Common_Licenses = string.Empty;
		
		/// <summary>
		/// Every id from here through AP_TL_My_Assemblies_Import_Gtc is read from the Adveon module
		/// by LoadAdveonHelpConfig.
		/// </summary>
		public static string AP_TL_My_Assemblies_Selected = string.Empty;
		public static string AP_TL_My_Items_Selected = string.Empty;
		public static string AP_TL_Catalog_Selected = string.Empty;
		public static string AP_TL_Listed_My_Assemblies = string.Empty;
		public static string AP_TL_Listed_My_Items = string.Empty;
		public static string AP_TL_Listed_Catalog = string.Empty;
		
		/// <summary>
		/// These are view and edit pages for the three tool lists. Each is looked up under a key
		/// identical to its field name.
		/// </summary>
		public static string AP_TL_My_Assemblies_Tool_View = string.Empty;
		public static string AP_TL_My_Items_Tool_View = string.Empty;
		public static string AP_TL_Catalog_Tool_View = string.Empty;
		public static string AP_TL_My_Items_Tool_Edit = string.Empty;
		
		/// <summary>
		/// Image, 2D drawing and 3D model ids exist per list. Only some lists have Edit variants,
		/// and each variant is loaded separately.
		/// </summary>
		public static string AP_TL_My_Assemblies_Tool_View_Item_Image_View = string.Empty;
		public static string AP_TL_My_Items_Tool_View_Item_Image_View = string.Empty;
		public static string AP_TL_Catalog_Tool_View_Item_Image_View = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_View_2d_Drawing_View = string.Empty;
		public static string AP_TL_My_Items_Tool_View_2d_Drawing_View = string.Empty;
		public static string AP_TL_Catalog_Tool_View_2d_Drawing_View = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_View_3d_Model_View = string.Empty;
		public static string AP_TL_My_Items_Tool_View_3d_Model_View = string.Empty;
		public static string AP_TL_Catalog_Tool_View_3d_Model_View = string.Empty;		
		public static string AP_TL_My_Assemblies_Tool_Edit_Item_Image_Edit = string.Empty;
        public static string AP_TL_My_Items_Tool_Edit_Item_Image_Edit = string.Empty;
        public static string AP_TL_My_Items_Tool_Edit_2d_Drawing_Edit = string.Empty;
        public static string AP_TL_My_Items_Tool_Edit_3d_Model_Edit = string.Empty;
		
		/// <summary>
		/// The parameter view ids exist for all three lists, but the edit id exists only for My
		/// Items.
		/// </summary>
		public static string AP_TL_My_Assemblies_Tool_View_Parameters_View = string.Empty;
		public static string AP_TL_My_Items_Tool_View_Parameters_View = string.Empty;
		public static string AP_TL_Catalog_Tool_View_Parameters_View = string.Empty;
		public static string AP_TL_My_Items_Tool_Edit_Parameters_Edit = string.Empty;
		
		/// <summary>
		/// Ids for the assembly editor's sub-steps. Each stays empty unless its exact key is
		/// configured.
		/// </summary>
		public static string AP_TL_My_Assemblies_Tool_View_Assembly_View = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Selection_Of_Assembly_Item_My_Items_Selected = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Selection_Of_Assembly_Item_Catalog_Selected = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Gauge_Lenght_Modificatioin = string.Empty;
		public static string AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Confirm_Assembly = string.Empty;
		
		/// <summary>
		/// Copy-to-My-Items ids, one per source: file, catalog and My Items.
		/// </summary>
		public static string Functions_Copy_To_My_Items_File = string.Empty;
		public static string Functions_Copy_To_My_Items_Catalog = string.Empty;
		public static string Functions_Copy_To_My_Items_MyItems = string.Empty;
		
		/// <summary>
		/// Ids for grid views with several rows selected, one per list.
		/// </summary>
		public static string AP_TL_My_Items_Grid_View_Multiple_Selected_Items = string.Empty;
		public static string AP_TL_Catalog_Grid_View_Multiple_Selected_Items = string.Empty;
		public static string AP_TL_My_Assemblies_Grid_View_Multiple_Selected_Items = string.Empty;

        /// <summary>
        /// Wizard step ids for a new assembly. Steps 3 and 4 each have two alternative pages.
        /// </summary>
        public static string AP_TL_My_Assemblies_New_Assembly_Step_1_Manufacturing_Process_Selection = string.Empty;
        public static string AP_TL_My_Assemblies_New_Assembly_Step_2_Tool_Assembly = string.Empty;
		public static string AP_TL_My_Assemblies_New_Assembly_Step_3_Tool_Assembly_Selection_Of_Assembly_Item_My_Items_Selected = string.Empty;
		public static string AP_TL_My_Assemblies_New_Assembly_Step_3_Tool_Assembly_Selection_Of_Assembly_Item_Catalog_Selected = string.Empty;
		public static string AP_TL_My_Assemblies_New_Assembly_Step_4_Tool_Assembly_Gauge_Length_Modification = string.Empty;
        public static string AP_TL_My_Assemblies_New_Assembly_Step_4_Tool_Assembly_Items_Count_Modification = string.Empty;
		public static string AP_TL_My_Assemblies_New_Assembly_Step_5_Tool_Assembly_Confirm_Assembly = string.Empty;

        public static string AP_TL_My_Items_New_Item = string.Empty;

        public static string Functions_Print_Summary = string.Empty;
        public static string Functions_Print_Detail = string.Empty;

        public static string AP_TL_My_Items_Tool_Edit_Insert_Interface_Code_Edit = string.Empty;

        public static string AP_TL_OnlineSources_ToolGuide = string.Empty;
        public static string AP_TL_OnlineSources_ToolsUnited = string.Empty;
        public static string AP_TL_My_Assemblies_Import_Gtc = string.Empty;

        /// <summary>
        /// Static initializers run in textual order before first use, so this holds the section
        /// when LoadHelpConfig runs. A missing section yields an empty one, which has no modules.
        /// </summary>
        private static HelpConfigurationSection _helpConfig = HelpConfigurationSection.GetConfig();


		/// <summary>
		/// All three modules are looked up before any loader runs. A missing module therefore
		/// throws before any field changes.
		/// </summary>
		public static void LoadHelpConfig()
		{
            // Module names are matched exactly. A missing name makes the indexer return null, so
            // reading HelpItemsCollection from it throws NullReferenceException. All three modules
            // must therefore be configured.
            var applicationHelpItems = _helpConfig.ModuleCollection["ApplicationPlatform"].HelpItemsCollection;
			var adveonHelpItems = _helpConfig.ModuleCollection["Adveon"].HelpItemsCollection;
            var adminHelpItems = _helpConfig.ModuleCollection["Administration"].HelpItemsCollection;

            // The three loaders assign disjoint sets of fields, so their order does not affect the
            // result.
            LoadApplicationHelpConfig(applicationHelpItems);
            LoadAdveonHelpConfig(adveonHelpItems);
			LoadAdministrationHelpConfig(adminHelpItems);
		}

        /// <summary>
        /// Only the AP id comes from the ApplicationPlatform module.
        /// </summary>
        private static void LoadApplicationHelpConfig(HelpElementCollection helpItems)
        {
            AP = GetHelpItem("AP", helpItems);
        }

		/// <summary>
		/// The item is found by exact, case-sensitive match of key against Id; otherwise the result
		/// is empty. For example, key "AP" with no Item Id="AP" gives an empty string, so a missing
		/// entry never leaves a field null. Each call scans all keys twice, once in ContainsKey and
		/// once in the indexer.
		/// </summary>
		private static string GetHelpItem(string key, HelpElementCollection helpItems)
		{
			return helpItems.ContainsKey(key) ? helpItems[key].Value : string.Empty;
		}
		
		/// <summary>
		/// Fills every Adveon-backed field. Each key passed to GetHelpItem is the field's own name,
		/// so renaming a field without changing its key string keeps the old configuration working.
		/// </summary>
		private static void LoadAdveonHelpConfig(HelpElementCollection helpItems)
		{
			// This key ends in lowercase "Tl". Because matching is case-sensitive, an entry with
			// Id "AP_Administration_TL" would not fill this field.
			AP_Administration_Tl = GetHelpItem("AP_Administration_Tl", helpItems);
			AP_Administration_TL_General_Settings = GetHelpItem("AP_Administration_TL_General_Settings", helpItems);
			AP_Administration_TL_User_Settings = GetHelpItem("AP_Administration_TL_User_Settings", helpItems);
            AP_Administration_TL_Gateways = GetHelpItem("AP_Administration_TL_Gateways", helpItems);

            AP_Administration_TL_Catalogs = GetHelpItem("AP_Administration_TL_Catalogs", helpItems);
			AP_Administration_TL_Catalogs_Catalog_Information = GetHelpItem("AP_Administration_TL_Catalogs_Catalog_Information", helpItems);
			AP_Administration_TL_Catalogs_Catalog_Information_Online = GetHelpItem("AP_Administration_TL_Catalogs_Catalog_Information_Online", helpItems);
            AP_Administration_TL_Catalogs_Add_New_Catalog = GetHelpItem("AP_Administration_TL_Catalogs_Add_New_Catalog", helpItems);
			AP_Administration_TL_Catalogs_Add_New_Catalog_Disclaimer = GetHelpItem("AP_Administration_TL_Catalogs_Add_New_Catalog_Disclaimer", helpItems);
            AP_Administration_TL_Catalogs_Add_New_Catalog_Select_File_To_Import = GetHelpItem("AP_Administration_TL_Catalogs_Add_New_Catalog_Select_File_To_Import", helpItems);
			AP_Administration_TL_Catalogs_Manage_Assortment = GetHelpItem("AP_Administration_TL_Catalogs_Manage_Assortment", helpItems);
			AP_Administration_TL_Catalogs_Delete = GetHelpItem("AP_Administration_TL_Catalogs_Delete", helpItems);
            AP_Administration_TL_Catalogs_Synchro_Cancel = GetHelpItem("AP_Administration_TL_Catalogs_Synchro_Cancel", helpItems);
            AP_Administration_TL_Backup = GetHelpItem("AP_Administration_TL_Backup", helpItems);
			
			AP_TL_My_Assemblies_Selected = GetHelpItem("AP_TL_My_Assemblies_Selected", helpItems);
			AP_TL_My_Items_Selected = GetHelpItem("AP_TL_My_Items_Selected", helpItems);
			AP_TL_Catalog_Selected = GetHelpItem("AP_TL_Catalog_Selected", helpItems);
			AP_TL_Listed_My_Assemblies = GetHelpItem("AP_TL_Listed_My_Assemblies", helpItems);
			AP_TL_Listed_My_Items = GetHelpItem("AP_TL_Listed_My_Items", helpItems);
			AP_TL_Listed_Catalog = GetHelpItem("AP_TL_Listed_Catalog", helpItems);
			AP_TL_My_Assemblies_Tool_View = GetHelpItem("AP_TL_My_Assemblies_Tool_View", helpItems);
			AP_TL_My_Items_Tool_View = GetHelpItem("AP_TL_My_Items_Tool_View", helpItems);
			AP_TL_Catalog_Tool_View = GetHelpItem("AP_TL_Catalog_Tool_View", helpItems);
			AP_TL_My_Items_Tool_Edit = GetHelpItem("AP_TL_My_Items_Tool_Edit", helpItems);
			AP_TL_My_Assemblies_Tool_View_Item_Image_View = GetHelpItem("AP_TL_My_Assemblies_Tool_View_Item_Image_View", helpItems);
			AP_TL_My_Items_Tool_View_Item_Image_View = GetHelpItem("AP_TL_My_Items_Tool_View_Item_Image_View", helpItems);
			AP_TL_Catalog_Tool_View_Item_Image_View = GetHelpItem("AP_TL_Catalog_Tool_View_Item_Image_View", helpItems);
			AP_TL_My_Assemblies_Tool_View_2d_Drawing_View = GetHelpItem("AP_TL_My_Assemblies_Tool_View_2d_Drawing_View", helpItems);
			AP_TL_My_Items_Tool_View_2d_Drawing_View = GetHelpItem("AP_TL_My_Items_Tool_View_2d_Drawing_View", helpItems);
			AP_TL_Catalog_Tool_View_2d_Drawing_View = GetHelpItem("AP_TL_Catalog_Tool_View_2d_Drawing_View", helpItems);
			AP_TL_My_Assemblies_Tool_View_3d_Model_View = GetHelpItem("AP_TL_My_Assemblies_Tool_View_3d_Model_View", helpItems);
			AP_TL_My_Items_Tool_View_3d_Model_View = GetHelpItem("AP_TL_My_Items_Tool_View_3d_Model_View", helpItems);
			AP_TL_Catalog_Tool_View_3d_Model_View = GetHelpItem("AP_TL_Catalog_Tool_View_3d_Model_View", helpItems);
			AP_TL_My_Assemblies_Tool_Edit_Item_Image_Edit = GetHelpItem("AP_TL_My_Assemblies_Tool_Edit_Item_Image_Edit", helpItems);
            AP_TL_My_Items_Tool_Edit_Item_Image_Edit = GetHelpItem("AP_TL_My_Items_Tool_Edit_Item_Image_Edit", helpItems);
			AP_TL_My_Items_Tool_Edit_2d_Drawing_Edit = GetHelpItem("AP_TL_My_Items_Tool_Edit_2d_Drawing_Edit", helpItems);
			AP_TL_My_Items_Tool_Edit_3d_Model_Edit = GetHelpItem("AP_TL_My_Items_Tool_Edit_3d_Model_Edit", helpItems);
			AP_TL_My_Assemblies_Tool_View_Parameters_View = GetHelpItem("AP_TL_My_Assemblies_Tool_View_Parameters_View", helpItems);
			AP_TL_My_Items_Tool_View_Parameters_View = GetHelpItem("AP_TL_My_Items_Tool_View_Parameters_View", helpItems);
			AP_TL_Catalog_Tool_View_Parameters_View = GetHelpItem("AP_TL_Catalog_Tool_View_Parameters_View", helpItems);
			AP_TL_My_Items_Tool_Edit_Parameters_Edit = GetHelpItem("AP_TL_My_Items_Tool_Edit_Parameters_Edit", helpItems);
			AP_TL_My_Assemblies_Tool_View_Assembly_View = GetHelpItem("AP_TL_My_Assemblies_Tool_View_Assembly_View", helpItems);
			AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit = GetHelpItem("AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit", helpItems);
			AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Selection_Of_Assembly_Item_My_Items_Selected = GetHelpItem("AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Selection_Of_Assembly_Item_My_Items_Selected", helpItems);
			AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Selection_Of_Assembly_Item_Catalog_Selected = GetHelpItem("AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Selection_Of_Assembly_Item_Catalog_Selected", helpItems);
			// The configuration Id must use exactly this spelling, letter for letter, or the field
			// stays empty.
			AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Gauge_Lenght_Modificatioin = GetHelpItem("AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Gauge_Lenght_Modificatioin", helpItems);
			AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Confirm_Assembly = GetHelpItem("AP_TL_My_Assemblies_Tool_Edit_Assembly_Edit_Confirm_Assembly", helpItems);
			Functions_Copy_To_My_Items_File = GetHelpItem("Functions_Copy_To_My_Items_File", helpItems);
			Functions_Copy_To_My_Items_Catalog = GetHelpItem("Functions_Copy_To_My_Items_Catalog", helpItems);
			Functions_Copy_To_My_Items_MyItems = GetHelpItem("Functions_Copy_To_My_Items_MyItems", helpItems);
			
			AP_TL_My_Items_Grid_View_Multiple_Selected_Items = GetHelpItem("AP_TL_My_Items_Grid_View_Multiple_Selected_Items", helpItems);
			AP_TL_Catalog_Grid_View_Multiple_Selected_Items = GetHelpItem("AP_TL_Catalog_Grid_View_Multiple_Selected_Items", helpItems);
			AP_TL_My_Assemblies_Grid_View_Multiple_Selected_Items = GetHelpItem("AP_TL_My_Assemblies_Grid_View_Multiple_Selected_Items", helpItems);

			AP_TL_My_Assemblies_New_Assembly_Step_1_Manufacturing_Process_Selection = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_1_Manufacturing_Process_Selection", helpItems);
            AP_TL_My_Assemblies_New_Assembly_Step_2_Tool_Assembly = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_2_Tool_Assembly", helpItems);
			AP_TL_My_Assemblies_New_Assembly_Step_3_Tool_Assembly_Selection_Of_Assembly_Item_My_Items_Selected = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_3_Tool_Assembly_Selection_Of_Assembly_Item_My_Items_Selected", helpItems);
			AP_TL_My_Assemblies_New_Assembly_Step_3_Tool_Assembly_Selection_Of_Assembly_Item_Catalog_Selected = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_3_Tool_Assembly_Selection_Of_Assembly_Item_Catalog_Selected", helpItems);
			AP_TL_My_Assemblies_New_Assembly_Step_4_Tool_Assembly_Gauge_Length_Modification = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_4_Tool_Assembly_Gauge_Length_Modification", helpItems);
            AP_TL_My_Assemblies_New_Assembly_Step_4_Tool_Assembly_Items_Count_Modification = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_4_Tool_Assembly_Items_Count_Modification", helpItems);
			AP_TL_My_Assemblies_New_Assembly_Step_5_Tool_Assembly_Confirm_Assembly = GetHelpItem("AP_TL_My_Assemblies_New_Assembly_Step_5_Tool_Assembly_Confirm_Assembly", helpItems);

		    // This id and the ones below are loaded from Adveon like the rest, despite the gap in
		    // the listing.
		    AP_TL_My_Items_New_Item = GetHelpItem("AP_TL_My_Items_New_Item", helpItems);

            Functions_Print_Summary = GetHelpItem("Functions_Print_Summary", helpItems);
            Functions_Print_Detail = GetHelpItem("Functions_Print_Detail", helpItems);

		    AP_TL_My_Items_Tool_Edit_Insert_Interface_Code_Edit = GetHelpItem("AP_TL_My_Items_Tool_Edit_Insert_Interface_Code_Edit", helpItems);
            AP_TL_OnlineSources_ToolGuide = GetHelpItem("AP_TL_OnlineSources_ToolGuide", helpItems);
            AP_TL_OnlineSources_ToolsUnited = GetHelpItem("AP_TL_OnlineSources_ToolsUnited", helpItems);
            AP_TL_My_Assemblies_Import_Gtc = GetHelpItem("AP_TL_My_Assemblies_Import_Gtc", helpItems);
		}
		
		/// <summary>
		/// Fills five general administration ids from the Administration module.
		/// </summary>
		private static void LoadAdministrationHelpConfig(HelpElementCollection helpItems)
		{
			AP_Administration = GetHelpItem("AP_Administration", helpItems);
			AP_Administration_Common = GetHelpItem("AP_Administration_Common", helpItems);
			AP_Administration_Common_Localization = GetHelpItem("AP_Administration_Common_Localization", helpItems);
			AP_Administration_Common_SaveLogFiles = GetHelpItem("AP_Administration_Common_SaveLogFiles", helpItems);
			AP_Administration_Common_Printing_Settings = GetHelpItem("AP_Administration_Common_Printing_Settings", helpItems);
		}
	}
}
