/*
 * Contract for holding the current help context and resolving help file and folder locations.
 */
using System;

namespace Eldatix.AP.Presentation.Help
{
	public  interface IHelpProvider
	{
		void SetCurrentHelpContext(IHelpContext helpContextContext);
		IHelpContext GetCurrentHelpContext();
		Uri GetHelpFileUri();
		string GetHelpFolder(string moduleName);
	}
}
