/*
 * Describes a customer's device: its name, language, how users authenticate on it, cloud flag,
 * lock and last-sync state, and per-user and per-group allow and deny lists. GetDevicesAsync
 * returns a read-only collection of these.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    internal interface IIdentityDeviceProfile
    {
        string Id { get; }
        string Name { get; }
        bool IsCloud { get; }
        int CustomerId { get; }
        string Language { get; }
        AuthenticationType AuthenticationType { get; }
        bool IsNewsFeedShown { get; }
        DateTimeOffset? LastSynchronizedOn { get; }
        string RemoteControlInformation { get; }
        bool IsLocked { get; }
        IReadOnlyCollection<string> AllowedUsers { get; }
        IReadOnlyCollection<string> DisallowedUsers { get; }
        IReadOnlyCollection<string> DisallowedUserGroups { get; }
    }
}
