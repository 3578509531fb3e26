namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The serialized values are the strings "1" to "5", matching each member's integer value.
    /// </summary>
    public enum AccessType
    {
        [EnumMember(Value = "1")] Blocked = 1,
        [EnumMember(Value = "2")] Assigned = 2,
        [EnumMember(Value = "3")] Restricted = 3,
        [EnumMember(Value = "4")] IndirectlyAssigned = 4,
        [EnumMember(Value = "5")] NoAssignment = 5
    }
}
