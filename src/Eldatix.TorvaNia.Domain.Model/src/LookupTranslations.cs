/*
 * Holds a Name together with its translations as name/value pairs.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
    public class LookupTranslations
    {
        #region Properties
        public string Name { get; set; }
        public NameValuePair[] Translations { get; set; }
        #endregion
    }
}
