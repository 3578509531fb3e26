namespace Eldatix.TorvaNia.Application.Properties
{
    /// <summary>
    /// Texts of the responses this assembly writes.
    /// </summary>
    internal static class Resources
    {
        internal static string ForbiddenMessage => "You are not allowed to access this resource.";
    }
}
