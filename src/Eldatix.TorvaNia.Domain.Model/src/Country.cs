/*
 * Describes one country by its English and French short names, its two- and three-letter codes and
 * a 16-bit numeric code.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model
{
	public class Country
	{
		#region Properties

		public string EnglishShortName { get; set; }

        public string FrenchShortName { get; set; }

        public string Alpha2Code { get; set; }

        public string Alpha3Code { get; set; }

        public Int16 Numeric { get; set; }

		#endregion
	}
}
