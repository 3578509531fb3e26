namespace Eldatix.TorvaNia.Core.Extensions;

public static partial class ApplicationSetupExtensions
{
    /// <summary>
    /// The application setup context that the setup steps pass along.
    /// </summary>
    public interface IContext
    {
    }
}
