/*
 * Loads strongly typed settings objects from a JSON file, optionally layered with Azure App
 * Configuration and environment variables, and hands each type out through a lazily built object.
 * Each Settings<T> subclass keeps one static holder whose Get returns the value of a Lazy<T>. The
 * first read runs InitializeSettings, which builds or reuses a configuration cached per file path,
 * binds the type's section, runs Init and raises the static Reloaded event. A per-type change
 * token and the EnvironmentVariablesPrefix setter both swap in a fresh Lazy, so the next read
 * rebinds while objects handed out earlier stay as they were. Changing DefaultSettingsPath clears
 * the shared caches but leaves already built values in place.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;

namespace Eldatix.TorvaNia.Configuration
{
    public abstract class Settings
    {
        /// <summary>
        /// Relative to the directory of this library's assembly, which InitializeLazy prepends when
        /// no explicit path is given.
        /// </summary>
        private static string _defaultSettingsPath =  Path.Combine("PackageRoot", "Config", "Settings.json");

        public static string DefaultSettingsPath
        {
            get
            {
                return _defaultSettingsPath;
            }
            set
            {
                // Only a real change clears the caches. The new path is read the next time a Lazy
                // runs its factory, so values already built keep the old file until something
                // replaces their Lazy.
                if (value != _defaultSettingsPath)
                {
                    _defaultSettingsPath = value;
                    _configurations.Clear();
                    _observers.Clear();
                }
            }
        }

        private static string _environmentVariablesPrefix;

        public static string EnvironmentVariablesPrefix
        {
            get
            {
                return _environmentVariablesPrefix;
            }
            set
            {
                // Clears both caches, then tells every Settings<T> instance to replace its Lazy,
                // so each type rebinds with the new prefix on its next read.
                if (value != _environmentVariablesPrefix)
                {
                    _environmentVariablesPrefix = value;
                    _configurations.Clear();
                    _observers.Clear();

                    EnvironmentVariablesPrefixChanged?.Invoke(typeof(Settings), EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Each Settings&lt;T&gt; constructor attaches a handler here, so every constructed
        /// instance is reset on a prefix change, including ones made by the binder or as fallbacks.
        /// </summary>
        protected static EventHandler EnvironmentVariablesPrefixChanged;

        public sealed class ReloadedEventArgs : EventArgs
        {
            public Settings Settings { get; private set; }
            public string SettingsFilePath { get; }

            public ReloadedEventArgs(Settings settings, string settingsPath)
            {
                Settings = settings;
                SettingsFilePath = settingsPath;
            }
        }

        /// <summary>
        /// Static event, raised for every settings type after Init, carrying the freshly bound
        /// object and the file path it came from.
        /// </summary>
        public static event EventHandler<ReloadedEventArgs> Reloaded;

        protected Settings()
        {
        }

        /// <summary>
        /// Built configurations, keyed by lower-cased file path and shared by all types reading
        /// that file. The first type to build an entry decides whether environment variables are
        /// part of it.
        /// </summary>
        protected internal static readonly ConcurrentDictionary<string, IConfiguration> _configurations = new ConcurrentDictionary<string, IConfiguration>();

        /// <summary>
        /// Change-token registrations keyed by the type's full name, so each type registers at most
        /// one reload callback while the dictionary holds its entry.
        /// </summary>
        protected internal static readonly ConcurrentDictionary<string, IDisposable> _observers = new ConcurrentDictionary<string, IDisposable>();


        protected static void OnReloaded(object sender, Settings settings, string settingsPath)
        {
            Reloaded?.Invoke(sender, new ReloadedEventArgs(settings, settingsPath));
        }
    }

    /// <summary>
    /// Generic class for working with configuration settings.
    /// Do not use this class with generic params, which contain predefined objects.
    /// Be sure that the class, you use in generic params, includes a property with a setter which can be filled from the configuration file.
    /// </summary>
    public abstract class Settings<T> : Settings where T : Settings<T>, new()
    {
        /// <summary>
        /// Replaced rather than reset on reload; the factory runs on the first Value read after
        /// each replacement.
        /// </summary>
        private Lazy<T> _lazy;

        /// <summary>
        /// Managed thread id, set only while the binder fills this instance's object, so Get can
        /// detect a re-entrant read on that thread.
        /// </summary>
        private int? _bindingThread;

        /// <summary>
        /// Returns null instead of re-entering the Lazy, because a Lazy&lt;T&gt; whose factory
        /// reads its own Value on the same thread throws InvalidOperationException. Reads from
        /// other threads block until the value exists.
        /// </summary>
        protected T Get()
        {
            if (_lazy.IsValueCreated)
            {
                return _lazy.Value;
            }

            // We don't want to obtain settings before they're set from Microsoft.Extensions.Configuration library.
            return _bindingThread == Thread.CurrentThread.ManagedThreadId ? null : _lazy.Value;
        }

        /// <summary>
        /// Every construction, including the binder's new T() and the fallbacks, subscribes to
        /// EnvironmentVariablesPrefixChanged and gets its own unevaluated Lazy.
        /// </summary>
        protected Settings(string sectionName, string settingsPath = null, bool includeEnvironmentVariables = true)
        {
            EnvironmentVariablesPrefixChanged += (sender, args) =>
            {
                InitializeLazy(sectionName, settingsPath, includeEnvironmentVariables);
            };
            InitializeLazy(sectionName, settingsPath, includeEnvironmentVariables);
        }

        private void InitializeLazy(string sectionName, string settingsPath = null, bool includeEnvironmentVariables= true)
        {
            // Nothing is read yet: the path, including DefaultSettingsPath at that moment, is
            // resolved inside the factory. If the file is missing, InitializeSettings returns null
            // and the result is a plain new T() with initializer defaults, on which neither Init
            // nor Reloaded runs.
            _lazy = new Lazy<T>(() => InitializeSettings(sectionName, includeEnvironmentVariables, settingsPath ?? Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), DefaultSettingsPath)) ?? new T());
        }

        /// <summary>
        /// Init runs before Reloaded, so handlers see the object after its own post-binding
        /// adjustments. The sender is the holder instance, and the event's Settings is the bound
        /// object.
        /// </summary>
        protected void ProcessInit(T settings, string settingsPath)
        {
            settings.Init();
            OnReloaded(this, settings, settingsPath);
        }

        /// <summary>
        /// Hook for subclasses, called on each freshly bound or section-missing object before
        /// Reloaded; the base version does nothing.
        /// </summary>
        public virtual void Init()
        {

        }

        protected virtual T InitializeSettings(string sectionName, bool includeEnvironmentVariables, string settingsPath)
        {
            // Returning null lets the Lazy factory fall back to new T().
            if (!File.Exists(settingsPath))
            {
                return null;
            }

            // Paths that differ only in letter case share one built configuration.
            var configuration = _configurations.GetOrAdd(settingsPath.ToLowerInvariant(), _ =>
            {
                var rootConfigurationBuilder = new ConfigurationBuilder()
                                     .SetBasePath(Path.GetDirectoryName(settingsPath))
                                     .AddJsonFile(Path.GetFileName(settingsPath));

                // Azure App Configuration is added only when this environment variable holds a
                // non-blank connection string. Because it is added after the JSON file, its values
                // override the file's.
                var appConfiguration = Environment.GetEnvironmentVariable("AppConfiguration_ConnectionString");
    
                if(!string.IsNullOrWhiteSpace(appConfiguration))
                {
                    rootConfigurationBuilder.AddAzureAppConfiguration(options =>
                    {
                        options.Connect(appConfiguration)
                        .ConfigureKeyVault(keyVaultOptions =>
                        {
                            keyVaultOptions.SetCredential(new Azure.Identity.DefaultAzureCredential());
                        }).ConfigureRefresh(ao =>
                        {
                            // A change to the Version key makes the refresher reload all selected
                            // keys, which fires the reload token watched below.
                            ao.Register("Version", refreshAll: true);
                        });

                        // With a prefix set, keys without a label are selected first and keys
                        // labelled with the prefix second. The later selection wins for keys
                        // present in both.
                        if (!string.IsNullOrWhiteSpace(EnvironmentVariablesPrefix))
                        {
                            options.Select("*", "\0");

                            options.Select("*", EnvironmentVariablesPrefix);
                        }

                        // Loop started while the App Configuration options are set up: once a
                        // minute it asks the refresher to check the Version key, and it has no
                        // exit condition.
                        System.Threading.Tasks.Task.Run(async () =>
                        {
                            var refresher = options.GetRefresher();
                            while (true)
                            {
                                await refresher.TryRefreshAsync().ConfigureAwait(false);
                                await Task.Delay(TimeSpan.FromMinutes(1)).ConfigureAwait(false);
                            }
                        });
                    });
                }

                // Environment variables come after the file and App Configuration, so they
                // override both, and the prefixed ones are added last so they win over plain ones.
                // Example: with prefix ABC, ABC_MongoDb__Database is read as MongoDb:Database and
                // beats a plain MongoDb__Database.
                if (includeEnvironmentVariables)
                {
                    rootConfigurationBuilder.AddEnvironmentVariables();
                    if (!string.IsNullOrWhiteSpace(EnvironmentVariablesPrefix))
                    {
                        rootConfigurationBuilder.AddEnvironmentVariables(EnvironmentVariablesPrefix + "_");
                    }
                }

                return rootConfigurationBuilder.Build();
            });

            // One observer per type: when the shared configuration reloads, the type's Lazy is
            // replaced. The new values are bound on the next Instance read, not at the moment of
            // the change.
            _observers.GetOrAdd(typeof(T).FullName, _ =>
                ChangeToken.OnChange(
                    () => configuration.GetReloadToken(),
                    () => { InitializeLazy(sectionName, settingsPath, includeEnvironmentVariables); }
                )
            );

            // A null section name binds the whole configuration root; otherwise only that section
            // is bound.
            if (sectionName != null)
            {
                var section = configuration.GetSection(sectionName);
                // A missing section still yields a finished object with initializer defaults, Init
                // and Reloaded, but no binding.
                if (!section.Exists())
                {
                    var result = new T();

                    ProcessInit(result, settingsPath);

                    return result;
                }

                configuration = section;
            }

            T r;

            try
            {
                // Marks this thread while binding, so a read of Instance from code the binder runs
                // gets null from Get instead of recursing. The finally block clears the mark even
                // when binding throws.
                _bindingThread = Thread.CurrentThread.ManagedThreadId;
                r = configuration.Get<T>();
            }
            finally
            {
                _bindingThread = null;
            }

            // Init still runs inside the Lazy factory but after the mark is cleared. Reading its
            // own type's Instance from Init therefore re-enters the Lazy and throws; reading other
            // types' Instance, as ScalabilitySettings.Init does, starts their own bind.
            ProcessInit(r, settingsPath);

            return r;
        }
    }
}
