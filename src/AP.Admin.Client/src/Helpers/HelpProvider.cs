/*
 * Holds the current help context and turns it into the URI of the help page to show.
 * SetCurrentHelpContext stores the context that GetHelpFileUri later reads. With no context, or on
 * any exception while building the URIs, the index.htm page of the help folder is returned.
 */
using Eldatix.AP.Presentation.Help;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;

namespace Eldatix.CD.Admin.Client.Helpers
{
    [Export(typeof(IHelpProvider))]
    class HelpProvider : IHelpProvider
    {
        private IHelpContext _helpContext = null;

        public void SetCurrentHelpContext(IHelpContext helpContext)
        {
            _helpContext = helpContext;
        }

        public IHelpContext GetCurrentHelpContext()
        {
            return _helpContext;
        }

        public string GetHelpFolder(string moduleName)
        {
            // The module name is not used, so every module shares the Help folder beside the entry
            // assembly.
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().GetName().CodeBase) + "/" + "Help/";
        }

        public Uri GetHelpFileUri()
        {
            try
            {
                if (_helpContext == null)
                {
                    return new Uri(GetHelpFolder("") + "index.htm", UriKind.Absolute);
                }

                var helpFileUri = new Uri(GetHelpFolder(_helpContext.GetCurrentModule()) + _helpContext.GetCurrentContext());
                var entryFile = new Uri(GetHelpFolder(_helpContext.GetCurrentModule()) + _helpContext.GetMainEntryFilePath());

                // When the module's main entry file is a local path that does not exist, the
                // context is switched to its fallback paths first, and the page URI is rebuilt
                // from the updated context.
                if (entryFile.IsFile && !File.Exists(entryFile.LocalPath))
                {
                    _helpContext.SetFallbackPaths();  
                    helpFileUri = new Uri(GetHelpFolder(_helpContext.GetCurrentModule()) + _helpContext.GetCurrentContext());
                }

                return helpFileUri;
            }
            catch (Exception)
            {
                return new Uri(GetHelpFolder("") + "index.htm", UriKind.Absolute);
            }
        }
    }
}
