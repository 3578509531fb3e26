/*
 * Holds one translated entry as a flat record: an Id and an IsDeleted flag required by the two
 * implemented interfaces, plus one separate string property for each language-named field from
 * enUS to ptPT.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportTranslation : IIdentifyableType, IRemovableType
    {
        #region Properties

        #region Implementation of IIdentifyableType

        public string Id { get; set; }
        #endregion

        #region Implementation of IRemovableType

        public bool IsDeleted { get; set; }

        #endregion

        /// <summary>
        /// Each language field is set and read on its own, and nothing here fills one from another,
        /// so any field stays null until a text is assigned.
        /// </summary>
        public string enUS { get; set; }
        public string ruRU { get; set; }
        public string csCZ { get; set; }
        public string deDE { get; set; }
        public string zhCHS { get; set; }
        public string frFR { get; set; }
        public string itIT { get; set; }
        public string koKR { get; set; }
        public string nnNO { get; set; }
        public string plPL { get; set; }
        public string slSI { get; set; }
        public string esES { get; set; }
        public string svSE { get; set; }
        public string trTR { get; set; }
        public string huHU { get; set; }
        public string fiFI { get; set; }
        public string daDK { get; set; }
        public string ptPT { get; set; }
        #endregion
    }
}
