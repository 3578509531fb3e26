namespace TorvaNia.Core.Contracts
{
    /// <summary>
    /// The signed-in user as the shop-floor interface hands it to its client.
    /// </summary>
    public class UserView
    {
        public string Id { get; set; }
        public string Login { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
    }
}
