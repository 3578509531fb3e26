/*
 * Abstract DailyUseEntity that adds a PendingSynchronization flag.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public abstract class DailyUseChangeSensitiveEntity : DailyUseEntity
	{
        #region Properties
        public bool PendingSynchronization { get; set; }

        #endregion
    }
}
