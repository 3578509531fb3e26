using System;
using System.Collections.Generic;
using Eldatix.CD.Deployment.Contract;

namespace Eldatix.CD.Deployment.Metadata.Entities
{
    public class InstalledApplication
    {
        public InstalledApplication()
        {
            Settings = new List<Setting>();
            DiscoveryRegistrations = new List<Setting>();
            InstalledPackages = new List<InstalledPackage>();
        }

        public string Name { get; set; }

        public string Version { get; set; }

        public DateTime InstalledOn { get; set; }

        public List<Setting> Settings { get; set; }

        public List<Setting> DiscoveryRegistrations { get; set; }

        public List<InstalledPackage> InstalledPackages { get; set; }
    }

    public class InstalledPackage
    {
        public string Id { get; set; }

        public string Version { get; set; }
    }
}
