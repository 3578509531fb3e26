/*
 * Simple pair of a string Name and a string Value.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
    public class NameValuePair
    {
        #region Properties
        public string Name { get; set; }
        public string Value { get; set; }
        #endregion
    }
}
