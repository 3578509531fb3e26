/*
 * Resolves help topic identifiers for the admin client from the help configuration section, under
 * the module key "AdminClient". The public fields stay empty strings until LoadHelpConfig copies
 * each configured value into them, so it must run before any view reads an identifier. A key
 * missing from the configuration leaves its field empty.
 */
using Eldatix.AP.Presentation.Help;

namespace Eldatix.CD.Admin.Client.Helpers
{
    static class AdminClientHelpIdMap
    {
        /// <summary>
        /// Read once when the class is initialized and reused by every LoadHelpConfig call.
        /// </summary>
        private static readonly HelpConfigurationSection HelpConfig = HelpConfigurationSection.GetConfig();

        public static string Backup_DB_Doc = string.Empty;
        public static string Backup_Doc = string.Empty;
        public static string Backup_DB = string.Empty;
        public static string Restore_DB_Doc = string.Empty;
        public static string Restore_Doc = string.Empty;
        public static string Restore_DB = string.Empty;
        public static string Logging = string.Empty;
        public static string Maintenance = string.Empty;

        public static void LoadHelpConfig()
        {
            var helpItems = HelpConfig.ModuleCollection["AdminClient"].HelpItemsCollection;
            Backup_DB_Doc = GetHelpItem("Backup_DB_Doc", helpItems);
            Backup_Doc = GetHelpItem("Backup_Doc", helpItems);
            Backup_DB = GetHelpItem("Backup_DB", helpItems);
            Restore_DB_Doc = GetHelpItem("Restore_DB_Doc", helpItems);
            Restore_Doc = GetHelpItem("Restore_Doc", helpItems);
            Restore_DB = GetHelpItem("Restore_DB", helpItems);
            Logging = GetHelpItem("Logging", helpItems);
            Maintenance = GetHelpItem("Maintenance", helpItems);
        }

        private static string GetHelpItem(string key, HelpElementCollection helpItems)
        {
            // A missing key yields an empty identifier instead of an exception.
            if (!helpItems.ContainsKey(key))
            {
                return string.Empty;
            }
            return helpItems[key].Value;
        }
    }
}
