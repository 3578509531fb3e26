namespace Eldatix.TorvaNia.Domain.Services.Parsers.OData
{
    /// <summary>
    /// IPart interface
    /// </summary>
    public interface IPart
    {
        /// <summary>
        /// Gets or sets a value indicating whether this IPart is operand.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this IPart is operand; otherwise, <c>false</c>.
        /// </value>
        bool IsOperand { get; }
    }
}
