using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services.Parsers.OData
{
    /// <summary>
    /// PartList class
    /// </summary>
    /// <seealso cref="System.Collections.Generic.List{Eldatix.TorvaNia.Domain.Services.Parsers.OData.IPart}" />
    /// <seealso cref="Eldatix.TorvaNia.Domain.Services.Parsers.OData.IPart" />
    public class PartList : List<IPart>, IPart
    {
        #region IPart Members

        /// <summary>
        /// Gets or sets a value indicating whether this IPart is operand.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this IPart is operand; otherwise, <c>false</c>.
        /// </value>
        public bool IsOperand { get { return false; } }

        #endregion
    }
}
