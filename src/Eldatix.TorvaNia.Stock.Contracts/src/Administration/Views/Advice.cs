/*
 * Lists advice kinds whose serialized values are the strings "0" to "2", matching their implicit
 * integer values.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    using System.Runtime.Serialization;

    public enum Advice
    {
        [EnumMember(Value = "0")] ItemDurable,
        [EnumMember(Value = "1")] NoPick,
        [EnumMember(Value = "2")] NoTransactions
    }
}
