/*
 * Builds help page paths from a culture folder. The default constructor roots paths at the current
 * UI culture name. GetCurrentContext appends the help id after '#', and SetFallbackPaths switches
 * the root to /Default. Subclasses supply only the module name.
 */
using System.Globalization;

namespace Eldatix.AP.Presentation.Help
{
	public abstract class BaseHelpIdContext : IHelpContext
    {
	    protected string HelpId;
	    protected string MainEntryFilePath;
	    protected string BaseHelpPath;

	    protected BaseHelpIdContext()
	    {
		    HelpId = string.Empty;
		    BaseHelpPath = string.Format("/{0}", CultureInfo.CurrentUICulture.Name);
		    MainEntryFilePath = string.Format("{0}/Content/Default_CSH.html#", BaseHelpPath);
	    }

	    protected BaseHelpIdContext(string helpId)
	    {
		    HelpId = helpId;
	    }

		public void SetCurrentContext(string helpId)
		{
			HelpId = helpId;
		}

		public string GetCurrentContext()
		{
			// With culture de-DE and id X, this yields /de-DE/Content/Default_CSH.html#X.
			return MainEntryFilePath + HelpId;
		}

		public string GetMainEntryFilePath()
		{
			return string.Format("{0}/Content/Default_CSH.html", BaseHelpPath);
		}

		public abstract string GetCurrentModule();

		public void SetFallbackPaths()
		{
			BaseHelpPath = "/Default";
			MainEntryFilePath = string.Format("{0}/Content/Default_CSH.html#", BaseHelpPath);
		}
    }
}
