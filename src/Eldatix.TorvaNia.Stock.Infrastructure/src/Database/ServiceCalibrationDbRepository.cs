using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    /// <summary>
    /// ServiceCalibrationDbRepository class
    /// </summary>
    /// <remarks>
    /// This class is read only.
    /// </remarks>
    public class ServiceCalibrationDbRepository: ReadOnlyDbRepository<ServiceCalibration>, IServiceCalibrationRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceCalibrationDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        public ServiceCalibrationDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }

        /// <summary>
        /// Deletes all
        /// </summary>
        /// <param name="idsExcludeFilter">array of ids to exclude from being deleted</param>
        /// <returns>Number of changes</returns>
        public int DeleteAll(string[] idsExcludeFilter = null)
        {
            // This repository is read only, yet it still offers a bulk delete through the
            // DbContext extension. Ids in idsExcludeFilter are kept; the default null is passed on
            // unchanged.
            return DbContext.DeleteAll<ServiceCalibration>(idsExcludeFilter);
        }

    }
}
