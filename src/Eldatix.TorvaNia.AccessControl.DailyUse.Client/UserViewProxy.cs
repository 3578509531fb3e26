namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    /// <summary>
    /// A user of the daily-use access control (UserView); Name is the name the user signs in with.
    /// </summary>
    public class UserViewProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string UserName { get; set; }

        public string UserSurname { get; set; }

        public string Role { get; set; }
    }
}
