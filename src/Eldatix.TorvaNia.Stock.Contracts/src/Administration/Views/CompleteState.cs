/*
 * Completion states are numbered from 1, so the default enum value 0 matches no member.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public enum CompleteState
    {
        Incomplete = 1,
        Complete = 2,
        PartiallyIncomplete = 3
    }
}
