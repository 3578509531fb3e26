using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Contracts.Integration;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services.Integration
{
    /// <summary>
    /// Keeps the TorvaNia users of the customer's Trajectory (Apex) account in line with the
    /// daily-use users: first name "TorvaNiaUser", middle name the user group, last name the user
    /// name (the names the device access synchronization matches ACLs against), employee id the
    /// user id and badge number the user's card key. Users are kept per Apex account, which every
    /// device of the customer shares, so the device's serial number only names who asked.
    /// </summary>
    public sealed class TrajectoryUserSynchronizationService : ITrajectoryUserSynchronizationService
    {
        private const string TorvaNiaUserFirstName = "TorvaNiaUser";

        private readonly IReadOnlyUserRepository _userRepository;
        private readonly IDailyUseUserKeyService _userKeyService;
        private readonly IApexApiClientFactory _apexApiClientFactory;

        public TrajectoryUserSynchronizationService(IReadOnlyUserRepository userRepository, IDailyUseUserKeyService userKeyService,
            IApexApiClientFactory apexApiClientFactory)
        {
            _userRepository = userRepository;
            _userKeyService = userKeyService;
            _apexApiClientFactory = apexApiClientFactory;
        }

        public async Task SynchronizeUsersAsync(string serialNumber)
        {
            // The customer's Apex account is the one of the caller's token.
            var usersClient = _apexApiClientFactory.CreateUsersClient();

            var badges = _userKeyService.GetEntitiesViews()
                .Where(x => x.Type == DailyUseUserKeyType.Rfid || x.Type == DailyUseUserKeyType.Cardholder)
                .ToArray()
                .GroupBy(x => x.UserId)
                .ToDictionary(x => x.Key, x => x.First().Number);

            var users = _userRepository.Get()
                .Where(x => !x.IsDeleted)
                .Select(x => new { x.Id, x.Name, GroupName = x.UserGroup.Name })
                .ToArray();

            var trajectoryUsers = (await usersClient.GetActiveUsersAsync(TorvaNiaUserFirstName).ConfigureAwait(false))
                .ToDictionary(x => x.EmployeeId);

            foreach (var user in users)
            {
                badges.TryGetValue(user.Id, out var badgeNumber);

                if (!trajectoryUsers.TryGetValue(user.Id, out var trajectoryUser))
                {
                    await usersClient.CreateUserAsync(user.Id, TorvaNiaUserFirstName, user.GroupName, user.Name, badgeNumber).ConfigureAwait(false);
                }
                else if (trajectoryUser.MiddleName != user.GroupName || trajectoryUser.LastName != user.Name || trajectoryUser.BadgeNumber != badgeNumber)
                {
                    await usersClient.UpdateUserAsync(user.Id, TorvaNiaUserFirstName, user.GroupName, user.Name, badgeNumber, true).ConfigureAwait(false);
                }
            }

            // TorvaNia users of the account that are no daily-use user any more are deactivated.
            var userIds = users.Select(x => x.Id).ToHashSet();
            foreach (var trajectoryUser in trajectoryUsers.Values.Where(x => !userIds.Contains(x.EmployeeId)))
            {
                await usersClient.UpdateUserAsync(trajectoryUser.EmployeeId, trajectoryUser.FirstName, trajectoryUser.MiddleName, trajectoryUser.LastName, trajectoryUser.BadgeNumber, false).ConfigureAwait(false);
            }
        }
    }
}
