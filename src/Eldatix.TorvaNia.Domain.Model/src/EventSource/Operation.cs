namespace Eldatix.TorvaNia.Domain.Model.EventSource
{
    /// <summary>
    /// The operation a log entry or a validation refers to; logged by name.
    /// </summary>
    public enum Operation
    {
        Unknown,
        Add,
        Update,
        Delete,
        Create,
        CreateMany,
        Insert,
        Edit,
        Modify,
        Change,
        Patch,
        Put,
        Post,
        Get,
        Remove,
        Deletion,
        Undelete,
        Duplicated,
        Original,
        CRU,
        Return,
        Restock,
        Scrap,
        GetLocationsForReturn,
        AdministrationActions,
        ApproveLockRequest,
    }
}
