namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    public enum ScriptRepeatTypes
    {
        Once,
        Daily,
        Weekly,
        Monthly,
    }
}
