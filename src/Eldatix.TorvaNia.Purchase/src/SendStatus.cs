using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
	// model
    public class SendStatus : Entity, IAuthorizedEntity
	{
        /// <summary>
        /// Gets or sets target: vendor
        /// </summary>
        public String Target { get; set; }

        /// <summary>
        /// Gets or sets format: EMAIL, ...
        /// </summary>
        public String Format { get; set; }

        /// <summary>
        /// Gets or sets status reply from external system
        /// </summary>
        public Int32? Status { get; set; }

        /// <summary>
        /// Gets or sets timestamp when send was done
        /// </summary>
        public DateTimeOffset? DateSent { get; set; }
	}
}
