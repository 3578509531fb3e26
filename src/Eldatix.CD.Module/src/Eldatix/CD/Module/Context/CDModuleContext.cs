/*
 * Holds one module's settings, its parsed manifest XML and a list of service objects, reachable
 * through a static Current instance that only this assembly can set. Services are registered with
 * AddService until Freeze is called, after which further registration throws. Lookups scan that
 * list by type. OnModuleStatusChanged turns a module name and readiness flag into a
 * ModuleStatusChanged event for subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Eldatix.CD.Module.Context
{
    public sealed class CDModuleContext
    {
        private static CDModuleContext _current;

        public static CDModuleContext Current
        {
            get { return _current; }

            internal set { _current = value; }
        }

        public event EventHandler<CDModuleStatusEventArgs> ModuleStatusChanged;

        private List<Object> Services { get; } = new List<Object>();

        public IReadOnlyDictionary<String, String> Settings { get; }

        public RequiredSettingsDictionary RequiredSettings { get; }

        public XElement ManifestContent { get; }

        internal CDModuleContext([NotNull] IReadOnlyDictionary<String, String> settings,
                                 [NotNull] String manifestContent)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            if (manifestContent == null)
                throw new ArgumentNullException(nameof(manifestContent));

            Settings = settings;
            // RequiredSettings wraps the same dictionary instance, so both views always show the
            // same entries.
            RequiredSettings = new RequiredSettingsDictionary(Settings);
            // XElement.Parse throws on malformed XML, so a bad manifest makes construction fail
            // and no context is created.
            ManifestContent = XElement.Parse(manifestContent);
        }

        internal void AddService([NotNull] Object service)
        {
            if (service == null)
                throw new ArgumentNullException(nameof(service));

            if (IsFrozen)
                throw new InvalidOperationException("CDModuleContext is frozen.");

            Services.Add(service);
        }

        internal void Freeze()
        {
            IsFrozen = true;
        }

        internal void OnModuleStatusChanged(String moduleName, Boolean isReady)
        {
            // The null-conditional call skips raising the event when nobody has subscribed.
            ModuleStatusChanged?.Invoke(this, new CDModuleStatusEventArgs(moduleName, isReady));
        }

        public TService GetService<TService>() where TService : class
        {
            // Matching is by assignability, so one object implementing two interfaces answers
            // both; with several matches the earliest added wins; with none the result is null.
            return Services.OfType<TService>().FirstOrDefault();
        }

        public TService GetRequiredService<TService>() where TService : class
        {
            var service = GetService<TService>();

            if (service == null)
                throw new CDModuleContextException($"The requested service '{typeof (TService).FullName}' " +
                                                   "is not available.");

            return service;
        }

        private Boolean IsFrozen { get; set; }
    }
}
