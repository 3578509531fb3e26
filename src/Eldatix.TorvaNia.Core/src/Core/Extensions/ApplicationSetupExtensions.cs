/*
 * Provides fluent setup steps over an IContext. Each step casts it to the private Context and
 * returns any other implementation untouched. The steps write module names, a logger factory and a
 * logger into the context, and change static state in Settings and ServicePointManager that lasts
 * beyond the context. Order matters: AddModule must come before
 * AddSettingsEnvironmentVariablesPrefix, and an AddLoggerFactory overload must come before
 * AddExtensionsLogger or AddSettingsReloadLogging. Until AddExtensionsLogger runs, Logger is null
 * and the other steps skip their log messages.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Core.Extensions;
public static partial class ApplicationSetupExtensions
{
    public static IContext Create()
    {
        return new Context();
    }

    public static IContext AddModule<TStartup>(this IContext context)
    {
        if (context is Context castedContext)
        {
            // The namespace forms the logger category prefix, and the full name selects the
            // environment-variable prefix.
            castedContext.ModuleNamespace = typeof(TStartup).Namespace;
            castedContext.ModuleName = typeof(TStartup).FullName;
        }

        return context;
    }
    
    public static IContext AddDefaultSettingsPathSearch(this IContext context)
    {
        if (context is Context castedContext)
        {
            // Added to find settings' file in the local development
            var defaultSettingsPath = Settings.DefaultSettingsPath;
            var settingsPath = defaultSettingsPath;
            // Candidates are resolved against the assembly's directory, not the working directory.
            var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly()
                                                                 .Location);
            var pathToProj = @"..\..\";
            var alternativeLocation = Path.Combine(assemblyLocation, pathToProj, defaultSettingsPath);
            // The two-levels-up candidate is checked first and wins if both exist. If neither
            // exists, DefaultSettingsPath is left unchanged.
            if (Path.Exists(alternativeLocation))
            {
                // The stored value is the relative form, for example ..\..\ joined with the
                // default path, not the absolute alternativeLocation that was tested.
                settingsPath = Path.Combine(pathToProj, defaultSettingsPath);
                castedContext.Logger?.LogInformation("Default settings path updated to: {path}", settingsPath);
                Settings.DefaultSettingsPath = settingsPath;
                
                return context;
            }

            pathToProj = @"..\";
            alternativeLocation = Path.Combine(assemblyLocation, pathToProj, defaultSettingsPath);
            if (Path.Exists(alternativeLocation))
            {
                settingsPath = Path.Combine(pathToProj, defaultSettingsPath);
                castedContext.Logger?.LogInformation("Default settings path updated to: {path}", settingsPath);
                Settings.DefaultSettingsPath = settingsPath;
                
                return context;
            }
        }

        return context;
    }

    public static IContext AddSettingsEnvironmentVariablesPrefix(this IContext context)
    {
        if (context is Context castedContext)
        {
            var moduleName = castedContext.ModuleName;
            // Matching is a case-sensitive substring test on the full type name, checked in the
            // order shown. For example, a startup type Foo.AdminPortal.Startup gives "AP". A null
            // or unmatched name throws NotSupportedException.
            var envVarPrefix = moduleName switch
            {
                not null when moduleName.Contains("AdminPortal") => "AP",
                not null when moduleName.Contains("ManagementPortal") => "MP",
                not null when moduleName.Contains("ShopFloorInterface") => "SFI",
                _ => throw new NotSupportedException(castedContext.ModuleName + " module is not supported.")
            };

            // The prefix is static, so it applies process-wide and the last call wins.
            Settings.EnvironmentVariablesPrefix = envVarPrefix;
            castedContext.Logger?.LogInformation("Settings environment variables prefix set to: {moduleName}", Settings.EnvironmentVariablesPrefix);
        }

        return context;
    }

    public static IContext AddLoggerFactory(this IContext context)
    {
        // Default pipeline: Debug minimum level followed by SetupLogging.
        return AddLoggerFactory(context, builder => builder.SetMinimumLevel(LogLevel.Debug)
                                                           .SetupLogging());
    }

    public static IContext AddLoggerFactory(this IContext context, Action<ILoggingBuilder> configure)
    {
        // The factory is only stored on the context. Later steps create their loggers from it.
        if (context is Context castedContext)
            castedContext.LoggerFactory = LoggerFactory.Create(configure);

        return context;
    }

    public static IContext AddExtensionsLogger(this IContext context)
    {
        if (context is Context castedContext && ValidateLoggerFactory(castedContext.LoggerFactory))
            castedContext.Logger = castedContext.LoggerFactory.CreateLogger($"{castedContext.ModuleNamespace}.ApplicationSetupExtensions");

        return context;
    }

    public static IContext AddSettingsReloadLogging(this IContext context)
    {
        if (context is Context castedContext && ValidateLoggerFactory(castedContext.LoggerFactory))
        {
            var logger = castedContext.LoggerFactory.CreateLogger($"{castedContext.ModuleNamespace}.Settings.UpdateHandler");
            var serializerSettings = new JsonSerializerOptions
                                     {
                                         WriteIndented = true,
                                         ReferenceHandler = ReferenceHandler.IgnoreCycles,
                                     };
            // Subscribes to a static event, so each call to this step adds another handler and
            // each reload is logged once per handler. The settings are serialized with the
            // sender's runtime type. IgnoreCycles stops cyclic settings graphs from throwing
            // during serialization.
            Settings.Reloaded += (sender, e) =>
                                 {
                                     logger.LogDebug("{senderName} reloaded with values:{newLine}{settings}",
                                                     sender?.GetType().Name, Environment.NewLine, JsonSerializer.Serialize(e.Settings, sender?.GetType(), serializerSettings));
                                 };
            castedContext.Logger?.LogInformation("Settings reload monitoring configured.");
        }

        return context;
    }

    public static IContext SetupServicePointManager(this IContext context)
    {
        if (context is Context castedContext)
        {
            // Adds a handler that accepts a server certificate only when it has no SSL policy
            // errors. Calling this step again adds another handler.
            ServicePointManager.ServerCertificateValidationCallback += (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) =>
                                                                       {
                                                                           return errors == SslPolicyErrors.None;
                                                                       };

            // Scales with the CPU count. For example, 8 processors and a ConnectionsLimitScale of
            // 2 give 8 × 10 × 2 = 160 connections.
            ServicePointManager.DefaultConnectionLimit = Environment.ProcessorCount * 10 * ScalabilitySettings.Instance.ConnectionsLimitScale;
            ServicePointManager.UseNagleAlgorithm = false;
            // Requests with bodies are sent without first waiting for a 100-Continue reply.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.ReusePort = true;

            castedContext.Logger?.LogInformation("ServicePointManager configured.");
        }

        return context;
    }

    /// <summary>
    /// Returns true or throws and never returns false, so the &amp;&amp; guards in callers only
    /// skip non-Context inputs.
    /// </summary>
    private static bool ValidateLoggerFactory(this ILoggerFactory loggerFactory)
    {
        if (loggerFactory == null)
            throw new InvalidOperationException($"Any {nameof(AddLoggerFactory)} overload have to be called prior calling {nameof(AddSettingsReloadLogging)}.");
        return true;
    }

    /// <summary>
    /// Mutable state passed along the fluent chain. All four properties start as null until the
    /// matching step fills them.
    /// </summary>
    private class Context: IContext
    {
        public string ModuleNamespace { get; set; }
        public string ModuleName { get; set; }
        public ILoggerFactory LoggerFactory { get; set; }
        public ILogger Logger { get; set; }
    }
}
