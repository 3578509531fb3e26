namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// A time span given as optional weeks, days and hours (each stored in its own column).
    /// </summary>
    public class TimeSpecification
    {
        public int? Weeks { get; set; }
        public int? Days { get; set; }
        public int? Hours { get; set; }
    }
}
