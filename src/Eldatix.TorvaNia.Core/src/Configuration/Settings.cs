/*
 * Base for settings singletons: each subclass lazily binds one named section of a JSON settings
 * file, located next to the assembly by default. Azure App Configuration and environment variables
 * can be layered on top. Built configurations are cached per path in _configurations and shared by
 * every settings type. A reload token or a prefix change swaps in a fresh Lazy, so the next Get
 * rebinds. A per-instance thread marker stops a getter that re-enters during binding from
 * recursing into the Lazy.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.AzureAppConfiguration;
using Microsoft.Extensions.Primitives;
using Eldatix.TorvaNia.Configuration.Helpers;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Configuration
{
    public abstract class Settings<T> : Settings
        where T : Settings<T>, new()
    {
        /// <summary>
        /// Replaced wholesale by InitializeLazy, never reset in place, so readers see either the
        /// old or the new value.
        /// </summary>
        private Lazy<T> _lazy;
        /// <summary>
        /// Managed thread id currently running config.Get&lt;T&gt;(); null at all other times.
        /// </summary>
        private int? _bindingThread;

        protected T Get()
        {
            if (_lazy.IsValueCreated)
            {
                return _lazy.Value;
            }

            // Protection against circular dependency, binding calls getter indirectly.
            // Return null (default) from config during binding, as it may have properties initialized calling Instance in initializer
            var bindingThread = _bindingThread;
            // A property initializer that calls Instance during binding would re-enter the
            // thread-safe Lazy and throw InvalidOperationException, so that call gets null
            // instead. Other threads still block on _lazy.Value below until binding finishes.
            if (bindingThread == Thread.CurrentThread.ManagedThreadId)
            {
                return default;
            }

            return _lazy.Value;
        }

        protected Settings(string sectionName, string settingsPath = null, bool includeEnvironmentVariables = true)
        {
            // Captures the constructor arguments so every later rebuild uses the same section,
            // path and flag.
            void initializeLazyCallback(object sender, EventArgs args)
                => InitializeLazy(sectionName, settingsPath, includeEnvironmentVariables);

            EnvironmentVariablesPrefixChanged += initializeLazyCallback;

            // Runs once right away so _lazy is never null when Get is first called.
            initializeLazyCallback(this, EventArgs.Empty);
        }

        private void InitializeLazy(string sectionName, string settingsPath = null, bool includeEnvironmentVariables = true)
        {
            _lazy = new Lazy<T>(() =>
            {
                // With no explicit path, DefaultSettingsPath is combined with the directory of the
                // executing assembly.
                var res = InitializeSettings(sectionName, includeEnvironmentVariables, settingsPath ??
                    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DefaultSettingsPath));
                // A missing file yields null; a default T with its property initializers is used
                // instead.
                if (res == null)
                {
                    res = new T();
                }

                return res;
            }, true);
        }

        protected void ProcessInit(T settings, string settingsPath)
        {
            // Init runs before OnReloaded so reload listeners receive fully initialized settings.
            settings.Init();
            OnReloaded(this, settings, settingsPath);
        }

        public virtual void Init()
        {
        }

        protected virtual T InitializeSettings(string sectionName, bool includeEnvironmentVariables, string settingsPath)
        {
            // nothing to load
            if (!File.Exists(settingsPath))
            {
                return null;
            }

            // The key is lower-cased, so paths that differ only in case share one IConfiguration.
            // It is built once per path, so the first caller's includeEnvironmentVariables and the
            // prefix at that moment decide its sources.
            var config = _configurations.GetOrAdd(settingsPath.ToLowerInvariant(), _ =>
            {
                var builder = new ConfigurationBuilder()
                    .SetBasePath(Path.GetDirectoryName(settingsPath))
                    .AddJsonFile(Path.GetFileName(settingsPath));

                var appConfiguration = Environment.GetEnvironmentVariable("AppConfiguration_ConnectionString");
                if (!string.IsNullOrWhiteSpace(appConfiguration))
                {
                    builder.AddAzureAppConfiguration(options =>
                    {
                        options.Connect(appConfiguration)
                            .ConfigureKeyVault(keyVaultOptions =>
                            {
                                keyVaultOptions.SetCredential(new global::Azure.Identity.DefaultAzureCredential(false));
                            })
                            .ConfigureRefresh(o => o.Register("Version", true));

                        if (!string.IsNullOrWhiteSpace(EnvironmentVariablesPrefix))
                        {
                            // Loads unlabeled keys, then keys labeled with the prefix; the later
                            // selection wins for duplicate keys.
                            options.Select("*", LabelFilter.Null)
                                .Select("*", EnvironmentVariablesPrefix);
                        }

                        // Fire-and-forget loop that tries a refresh every 60 seconds for the life
                        // of the process.
                        Task.Run(async () =>
                        {
                            var refresher = options.GetRefresher();
                            while (true)
                            {
                                await refresher.TryRefreshAsync();
                                await Task.Delay(60000);
                            }
                        });
                    });
                }

                if (includeEnvironmentVariables)
                {
                    // Added after JSON and App Configuration, so these override them. The prefixed
                    // set comes last with the prefix stripped, e.g. prefix "Prod" turns
                    // "Prod_storage__ConnectionString" into "storage:ConnectionString".
                    builder.AddEnvironmentVariables();
                    if (!string.IsNullOrWhiteSpace(EnvironmentVariablesPrefix))
                    {
                        builder.AddEnvironmentVariables(EnvironmentVariablesPrefix + "_");
                    }
                }

                return builder.Build();
            });

            // One observer per settings type; on reload it rebuilds the Lazy so the next Get
            // rebinds from the new values.
            _observers.GetOrAdd(typeof(T).FullName, _ => ChangeToken.OnChange(() => config.GetReloadToken(),
                () => InitializeLazy(sectionName, settingsPath, includeEnvironmentVariables)));

            if (sectionName != null)
            {
                var section = config.GetSection(sectionName);
                // An absent section gives a default T, still passed through Init and OnReloaded,
                // instead of binding the whole configuration.
                if (!section.Exists())
                {
                    var val = new T();
                    ProcessInit(val, settingsPath);

                    return val;
                }
                config = section;
            }

            T settings;
            try
            {
                // Set immediately before binding and cleared in finally, so the marker is removed
                // even if binding throws.
                _bindingThread = Thread.CurrentThread.ManagedThreadId;
                settings = config.Get<T>();
            }
            finally
            {
                _bindingThread = null;
            }

            ProcessInit(settings, settingsPath);

            return settings;
        }
    }
}
