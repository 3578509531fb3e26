/*
 * Holds one product's identity for the bootstrapper as public mutable fields: upgrade and product
 * codes, version, name, type and a resume state. Four constructors cover the two ways a version
 * arrives (as a Version or as text), each with or without a resume state. The overloads that take
 * no resume state set it to DontKnow.
 */
using System;

namespace Eldatix.CD.Installer.Bootstrapper.Models
{
    public class CDProduct
    {
        public string UpgradeCode;
        public string ProductCode;
        public Version ProductVersion;
        public string ProductName;
        public CDProductType ProductType;
        public CDProductResumeState ResumeState;

        public CDProduct(
            string upgradeCode,
            string productCode,
            Version version,
            string name,
            CDProductType type,
            CDProductResumeState resumeState)
        {
            this.UpgradeCode = upgradeCode;
            this.ProductCode = productCode;
            this.ProductVersion = version;
            this.ProductName = name;
            this.ProductType = type;
            this.ResumeState = resumeState;
        }

        public CDProduct(
            string upgradeCode,
            string productCode,
            Version version,
            string name,
            CDProductType type)
        {
            this.UpgradeCode = upgradeCode;
            this.ProductCode = productCode;
            this.ProductVersion = version;
            this.ProductName = name;
            this.ProductType = type;
            // With no resume state supplied, DontKnow is stored as the default.
            this.ResumeState = CDProductResumeState.DontKnow;
        }

        public CDProduct(
            string upgradeCode,
            string productCode,
            string version,
            string name,
            CDProductType type,
            CDProductResumeState resumeState)
        {
            this.UpgradeCode = upgradeCode;
            this.ProductCode = productCode;
            // The text is parsed by Version's string constructor, so "1.2.3" gives major 1, minor
            // 2, build 3 and revision -1. Null or malformed text throws, and no product is
            // created.
            this.ProductVersion = new Version(version);
            this.ProductName = name;
            this.ProductType = type;
            this.ResumeState = resumeState;
        }

        public CDProduct(
            string upgradeCode,
            string productCode,
            string version,
            string name,
            CDProductType type)
        {
            this.UpgradeCode = upgradeCode;
            this.ProductCode = productCode;
            // Parsing works as in the overload above, so a bad version string throws here too.
            this.ProductVersion = new Version(version);
            this.ProductName = name;
            this.ProductType = type;
            this.ResumeState = CDProductResumeState.DontKnow;
        }
    }
}
