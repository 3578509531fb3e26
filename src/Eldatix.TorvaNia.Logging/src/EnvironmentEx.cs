/*
 * Works out a host name, a slot name and a short instance id from environment variables, and falls
 * back to the machine name when those variables are absent. The provider combines the three into
 * its worker instance label. On Windows, a variable missing from the process scope is also looked
 * up at machine scope.
 */
using System;
using System.Linq;

namespace Eldatix.TorvaNia.Logging;

public class EnvironmentEx
{
    private const string WebSiteSiteNameEnvironmentVariableName = "WEBSITE_SITE_NAME";
    private const string WebSiteDeploymentIdEnvironmentVariableName = "WEBSITE_DEPLOYMENT_ID";
    private const string WebSiteInstanceIdEnvironmentVariableName = "WEBSITE_INSTANCE_ID";

    private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
    private static readonly bool IsUnix = Environment.OSVersion.Platform == PlatformID.Unix;

    private static string GetEnvironmentVariable(string variable)
    {
        var value = Environment.GetEnvironmentVariable(variable, EnvironmentVariableTarget.Process);
        if (IsWindows && string.IsNullOrEmpty(value))
        {
            value = Environment.GetEnvironmentVariable(variable, EnvironmentVariableTarget.Machine);
        }
        return value;
    }

    /// <summary>
    /// Takes the text before the first "__" in WEBSITE_DEPLOYMENT_ID on Windows or in
    /// WEBSITE_SITE_NAME on Unix, so "app__staging" gives "app".
    /// </summary>
    public static string MachineName
    {
        get
        {
            if (IsWindows)
            {
                var deploymentId = GetEnvironmentVariable(WebSiteDeploymentIdEnvironmentVariableName);
                if (deploymentId != null)
                {
                    return deploymentId.Split(new string[] { "__" }, StringSplitOptions.None).FirstOrDefault();
                }
            }
            else if (IsUnix)
            {
                var deploymentId = GetEnvironmentVariable(WebSiteSiteNameEnvironmentVariableName);
                if (deploymentId != null)
                {
                    return deploymentId.Split(new string[] { "__" }, StringSplitOptions.None).FirstOrDefault();
                }
            }
            return Environment.MachineName;
        }
    }
    /// <summary>
    /// Takes the text after the first "__", or "----" when there is none. It returns "----" on Unix
    /// when the variable is unset, and null on Windows without the variable and on every other
    /// platform. The provider needs both slot and instance to be non-null, so a null here leaves
    /// the label as the machine name alone.
    /// </summary>
    public static string SlotName
    {
        get
        {
            if (IsWindows)
            {
                var deploymentId = GetEnvironmentVariable(WebSiteDeploymentIdEnvironmentVariableName);
                if (deploymentId != null)
                {
                    return deploymentId.Split(new string[] { "__" }, StringSplitOptions.None).Skip(1).FirstOrDefault() ?? "----";
                }
            }
            else if (IsUnix)
            {
                var deploymentId = GetEnvironmentVariable(WebSiteSiteNameEnvironmentVariableName);
                if (deploymentId != null)
                {
                    return deploymentId.Split(new string[] { "__" }, StringSplitOptions.None).Skip(1).FirstOrDefault() ?? "----";
                }

                return "----";
            }

            return null;
        }
    }

    /// <summary>
    /// Keeps only the first four characters of the instance id, and shorter values are kept whole.
    /// </summary>
    public static string InstanceName
    {
        get
        {
            var value = GetEnvironmentVariable(WebSiteInstanceIdEnvironmentVariableName);
            if (value != null)
            {
                return new string(value.Take(4).ToArray());
            }
            return null;
        }
    }
}
