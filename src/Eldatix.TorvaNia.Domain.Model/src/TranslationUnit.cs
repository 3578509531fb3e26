/*
 * Pairs a culture code with the translated text for it.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class TranslationUnit
	{
		#region Properties

        public string CultureCode { get; set; }

        public string Translation { get; set; }

        #endregion
    }
}
