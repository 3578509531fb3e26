namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    // The setting values store these by name (nameof / ToString); members are the ones the settings defaults name,
    // in the order of their AllowedValues lists.

    public enum CurrencyPositionType
    {
        Before,
        After
    }

    public enum SeparatorType
    {
        Space,
        Comma,
        Dot
    }

    public enum ItemType
    {
        Consumable,
        Durable
    }

    public enum ItemStatus
    {
        Defined,
        Released,
        Obsolete,
        Outgoing
    }

    public enum LogInOptionType
    {
        Undefined,
        UsernamePassword,
        CardOrCoges
    }

    public enum PickingFlowType
    {
        ItemFirst,
        CostAllocationFirst
    }

    public enum ItemView
    {
        Image,
        Drawing,
        ItemInformation
    }

    public enum ShowPriceAsType
    {
        NetPrice
    }

    public enum ReminderType
    {
        Undefined,
        TimeInterval,
        PerYear
    }

    public enum TimeUnitType
    {
        Undefined,
        Hours,
        Days,
        Months,
        Weeks
    }

    public enum PickingItemIdentificationType
    {
        Undefined,
        ItemId,
        ItemName
    }

    public enum StandardCostRecalculation
    {
        Never,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}

namespace Eldatix.TorvaNia.Domain.Model.Lookups.Enum
{
    /// <summary>
    /// Purchase notification types, stored as a number in the NotificationTypes setting; None when none is chosen.
    /// </summary>
    public enum NotificationType
    {
        None = 0
    }
}
