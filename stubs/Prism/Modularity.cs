// Stand-in for Prism 5 (Microsoft.Practices.Prism.Modularity), not the real library.
namespace Microsoft.Practices.Prism.Modularity
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Reflection;

    public interface IModule
    {
        void Initialize();
    }

    public class ModuleInfo
    {
        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public string Ref { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();
    }

    /// <summary>Reads the modules listed in the application configuration's "modules" section.</summary>
    public class ConfigurationModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules
        {
            get { return _modules; }
        }

        public void Initialize()
        {
            _modules.Clear();
            var section = ConfigurationManager.GetSection("modules") as ModulesConfigurationSection;
            if (section == null)
            {
                return;
            }

            foreach (ModuleConfigurationElement element in section.Modules)
            {
                _modules.Add(new ModuleInfo { ModuleName = element.ModuleName, ModuleType = element.ModuleType, Ref = element.AssemblyFile });
            }
        }

        /// <summary>Loads each module's assembly, creates the module and initializes it.</summary>
        internal void InitializeModules()
        {
            // Modules start in the order they are listed, with no dependency ordering. Prism's
            // ModuleManager also orders modules by their declared dependencies, which this stub's
            // configuration element cannot carry.
            foreach (var module in _modules)
            {
                var assembly = string.IsNullOrEmpty(module.Ref) ? Assembly.GetEntryAssembly() : Assembly.LoadFrom(module.Ref);
                var type = assembly.GetType(module.ModuleType.Split(',')[0].Trim(), true);
                ((IModule)Activator.CreateInstance(type)).Initialize();
            }
        }
    }

    public class ModulesConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ModuleConfigurationElementCollection Modules
        {
            get { return (ModuleConfigurationElementCollection)base[""]; }
        }
    }

    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public ModuleConfigurationElementCollection()
        {
            AddElementName = "module";
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }

    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("assemblyFile")]
        public string AssemblyFile
        {
            get { return (string)base["assemblyFile"]; }
        }

        [ConfigurationProperty("moduleType", IsRequired = true)]
        public string ModuleType
        {
            get { return (string)base["moduleType"]; }
        }

        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName
        {
            get { return (string)base["moduleName"]; }
        }
    }
}
