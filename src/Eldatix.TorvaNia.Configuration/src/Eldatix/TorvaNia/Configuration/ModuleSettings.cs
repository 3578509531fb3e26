
/*
 * Plain holder for a BaseUri, with no Settings base, section name or Instance accessor.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class ModuleSettings
    {
        public string BaseUri { get; set; }
    }
}
