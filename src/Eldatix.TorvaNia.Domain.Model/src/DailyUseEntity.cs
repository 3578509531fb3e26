/*
 * EntityBase subclass that adds an optional LinkedEntityVersion number.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
    public class DailyUseEntity : EntityBase
	{
        #region Properties
        public int? LinkedEntityVersion { get; set; }

        #endregion
    }
}
