/*
 * Builds help file paths from a base folder and a topic id. The base folder starts as the current
 * UI culture name, and SetFallbackPaths switches it to Default. GetCurrentContext appends the
 * topic id as a fragment to the main entry path.
 */
using System.Globalization;
using Eldatix.AP.Presentation.Help;

namespace Eldatix.CD.Admin.Client.Helpers
{
    internal class AdminClientHelpContext : IHelpContext
    {
        private string _helpId;
        private string _baseHelpPath;

        public AdminClientHelpContext(string helpId)
        {
            _helpId = helpId;
            // The invariant UI culture has an empty name, which gives a path starting with a
            // slash.
            _baseHelpPath = CultureInfo.CurrentUICulture.Name ?? "";
        }

        public void SetFallbackPaths()
        {
            _baseHelpPath = "Default";
        }

        public void SetCurrentContext(string helpId)
        {
            _helpId = helpId;
        }

        public string GetCurrentContext()
        {
            // Example: culture de-DE and id Topic1 give "de-DE/Content/Default_CSH.html#Topic1".
            return GetMainEntryFilePath() + "#" + _helpId;
        }

        public string GetMainEntryFilePath()
        {
            return _baseHelpPath + @"/" + "Content" + "/" + "Default_CSH.html";
        }

        public string GetCurrentModule()
        {
            return string.Empty;
        }
    }
}
