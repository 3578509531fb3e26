namespace Eldatix.TorvaNia.AccessControl.Proxies
{
    /// <summary>
    /// A customer as the access control module serves it (Customer), with the members its callers read.
    /// </summary>
    public class CustomerProxy
    {
        public int Id { get; set; }

        public int BrandId { get; set; }

        public string ShortName { get; set; }
    }
}
