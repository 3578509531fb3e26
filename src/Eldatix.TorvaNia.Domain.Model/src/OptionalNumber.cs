/*
 * Pairs an IsEmpty flag with a nullable integer Value.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public sealed class OptionalNumber
	{
        #region Properties

		public bool IsEmpty { get; set; }

        public int? Value { get; set; }

        #endregion Properties
    }
}
