/*
 * Contract for tracking a help id and building help paths from it.
 */
namespace Eldatix.AP.Presentation.Help
{
	public interface IHelpContext
	{
		void SetFallbackPaths();
		void SetCurrentContext(string helpId);
		string GetCurrentContext();
		string GetCurrentModule();
		string GetMainEntryFilePath();
	}
}
