/*
 * Returns the DescriptionAttribute text on an ApplicationInstallationState enum member, found by
 * reflection on the field with that member's name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Eldatix.CD.Manager.Applications
{
    public static class ApplicationInstallationStateExtensions
    {
        public static string GetDescription(this ApplicationInstallationState applicationInstallationState)
        {
            // A value that is not a named member, or a member without a Description attribute,
            // makes this throw instead of returning null.
            return applicationInstallationState
                .GetType()
                .GetField(Enum.GetName(typeof(ApplicationInstallationState), applicationInstallationState))
                .GetCustomAttributes(typeof(DescriptionAttribute))
                .OfType<DescriptionAttribute>()
                .Select(i => i.Description)
                .First();
        }
    }
}
