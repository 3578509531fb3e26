/*
 * Thrown when no embedded skin manifest matches the requested brand name.
 */
using System;

namespace WELTEDEX.Presentation.UI.Utility.SkinManifests
{
	public class SkinManifestNotFoundException : Exception
	{
		public SkinManifestNotFoundException(string message) : base(message)
		{
		}
	}
}
