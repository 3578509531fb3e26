namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The serialized values are the strings "1" to "14", matching each member's integer value. Values 6 to 14
    /// (the names the cost-allocation tree services give) are chosen: the tree does not give them.
    /// </summary>
    public enum AccessType
    {
        [EnumMember(Value = "1")] Blocked = 1,
        [EnumMember(Value = "2")] Assigned = 2,
        [EnumMember(Value = "3")] Restricted = 3,
        [EnumMember(Value = "4")] IndirectlyAssigned = 4,
        [EnumMember(Value = "5")] NoAssignment = 5,
        [EnumMember(Value = "6")] YesUser = 6,
        [EnumMember(Value = "7")] YesGroup = 7,
        [EnumMember(Value = "8")] NoGroup = 8,
        [EnumMember(Value = "9")] No = 9,
        [EnumMember(Value = "10")] Available = 10,
        [EnumMember(Value = "11")] Inherited = 11,
        [EnumMember(Value = "12")] Granted = 12,
        [EnumMember(Value = "13")] NotAvailable = 13,
        [EnumMember(Value = "14")] NotGranted = 14
    }
}
