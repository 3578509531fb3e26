/*
 * One stored translation of a text into a culture, with its version and modification time.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model
{
	public class TranslationEntry : IIdentifyableType, IModifyableType, IDbIdentifyableType
	{
        private string _id;

		#region Properties

        /// <summary>
        /// The getter always derives the value from InternalId, e.g. 42 gives "42".
        /// </summary>
        public string Id
        {
            get => this.InternalId.ToString();
            set => _id = value;
        }

        public int InternalId { get; set; }

        public string CultureCode { get; set; }

        public string Translation { get; set; }

        public int? Version { get; set; }

        public DateTimeOffset? LastModified { get; set; }

        #endregion Properties
    }
}
