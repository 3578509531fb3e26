namespace Eldatix.TorvaNia.Reporting.Client.Proxies
{
    /// <summary>
    /// A report definition of the reporting module.
    /// </summary>
    public class ReportProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
