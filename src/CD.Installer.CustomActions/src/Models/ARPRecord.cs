/*
 * Wraps a product's Add/Remove Programs entry in the registry. A record reads the current display
 * values from its Uninstall key when constructed and caches them, and each setter writes one value
 * to the registry before updating the cache. BundleARPRecord keeps the base behavior in the 32-bit
 * view, while ProductARPRecord also writes to the Windows Installer Products key, whose name
 * InstallerProductId derives by reordering the GUID's characters.
 */
using System;
using System.IO;
using CD.Installer.CustomActions.Helpers;
using Microsoft.Win32;

namespace CD.Installer.CustomActions.Models
{
    abstract class ARPRecord
    {
        #region NON_ABSTRACB_ARP_RECORD
        protected readonly Guid _productId;
        protected readonly RegistryView _registryView;
        /// <summary>
        /// Full Uninstall key path for this id, used by every base setter.
        /// </summary>
        protected readonly string _productRegKeyPath;

        //Product displayed name in ARP - example : C&P
        protected string displayName;
        //Product version - example: 3.0.0.0
        protected System.Version displayVersion;

        //Publisher for the product
        protected string publisher;
        //Determines if product is shown or not in Programs and Features - example: 1
        protected bool showInProgramsAndFeatures;

        //Path to product icon in ARP - example: "%~dp0Cleaning&Plugging.ico"
        protected string productIconPath;

        protected ARPRecord(string productId, RegistryView registryView)
        {
            // Guid.Parse throws on text that is not a GUID; formatting with B and ToUpper then
            // gives a braced, uppercase key name such as {0A1B...}.
            _productId = Guid.Parse(productId);
            _productRegKeyPath = Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", _productId.ToString("B").ToUpper());
            _registryView = registryView;

            // Run from the constructor, so each record holds the registry's values from the moment
            // it exists.
            PopulateProductArpInfo();
        }

        protected virtual void PopulateProductArpInfo()
        {
            RegistryKey key = RegistryHelper.OpenSubKey(_registryView, _productRegKeyPath);

            displayName = (string)key.GetValue("DisplayName");
            // DisplayVersion must be present and parseable: a missing value gives a null string
            // and the Version constructor throws.
            displayVersion = new Version((string)key.GetValue("DisplayVersion"));
            publisher = (string)key.GetValue("Publisher");
            // Stored inverted: a missing SystemComponent converts to false and the entry counts as
            // shown, while a value of 1 means hidden.
            showInProgramsAndFeatures = !Convert.ToBoolean(key.GetValue("SystemComponent"));
            productIconPath = (string)key.GetValue("DisplayIcon");

            key.Close();
        }

        public string DisplayName => displayName;
        public Version DisplayVersion => displayVersion;
        public string Publisher => publisher;
        public bool ShowInProgramsAndFeatures => showInProgramsAndFeatures;
        public string IconPath => productIconPath;

        public virtual void SetDisplayName(string newValue)
        {
            RegistryHelper.SetSubKeyValue(_registryView, _productRegKeyPath, "DisplayName", newValue);
            displayName = newValue;
        }

        public virtual void SetDisplayVersion(Version newValue)
        {
            RegistryHelper.SetSubKeyValue(_registryView, _productRegKeyPath, "DisplayVersion", newValue);
            displayVersion = newValue;
        }

        public virtual void SetPublisher(string newValue)
        {
            RegistryHelper.SetSubKeyValue(_registryView, _productRegKeyPath, "Publisher", newValue);
            publisher = newValue;
        }

        public virtual void SetShowInProgramsAndFeatures(bool newValue)
        {
            // Written inverted and as a DWORD, mirroring how PopulateProductArpInfo reads it back.
            RegistryHelper.SetSubKeyValue(_registryView, _productRegKeyPath, "SystemComponent", !newValue, RegistryValueKind.DWord);
            showInProgramsAndFeatures = newValue;
        }

        public virtual void SetProductIcon(string newValue)
        {
            RegistryHelper.SetSubKeyValue(_registryView, _productRegKeyPath, "DisplayIcon", newValue);
            productIconPath = newValue;
        }
        #endregion
    }

    /// <summary>
    /// Represents bundle ARP records.
    /// </summary>
    class BundleARPRecord : ARPRecord
    {
        /// <summary>
        /// Bundle entries are looked up in the 32-bit view.
        /// </summary>
        public BundleARPRecord(string bundleId) : base(bundleId, RegistryView.Registry32){}
    }

    /// <summary>
    /// Represents product ARP record
    /// </summary>
    class ProductARPRecord : ARPRecord
    {
        readonly string _productClassRegKeyPath;
        readonly InstallerProductId _productIdInfo;

        //Path to product icon inside product class - example: "[InstallDir]]Cleaning&Plugging.ico"
        string productClassIconPath;

        public ProductARPRecord(string productId) : base(productId, RegistryView.Registry32)
        {
            _productIdInfo = new InstallerProductId(productId);
            // The Products key is named by the reshuffled GUID rather than the braced form used
            // under Uninstall.
            _productClassRegKeyPath = Path.Combine(@"SOFTWARE\Classes\Installer\Products", _productIdInfo.ReshuffledGuid);
         }

        public Guid ProductGuid => _productIdInfo.Guid;

        public string ReshuffledGuid => _productIdInfo.ReshuffledGuid;

        public string ProductClassIconPath => productClassIconPath;

        public override void SetDisplayName(string newValue)
        {
            // Keeps the product's two registry names in step: DisplayName under Uninstall and
            // ProductName under Installer\Products.
            RegistryHelper.SetSubKeyValue(RegistryView.Registry32, _productRegKeyPath, "DisplayName", newValue);
            RegistryHelper.SetSubKeyValue(RegistryView.Registry32, _productClassRegKeyPath, "ProductName", newValue);
            displayName = newValue;
        }

        public override void SetProductIcon(string newValue)
        {
            // Writes ProductIcon in the Products key only, leaving DisplayIcon under Uninstall as
            // it was; both cached paths take the new value.
            RegistryHelper.SetSubKeyValue(RegistryView.Registry32, _productClassRegKeyPath, "ProductIcon", newValue);
            productIconPath = newValue;
            productClassIconPath = newValue;
        }
    }

    /// <summary>
    /// Represent product id info
    /// </summary>
    class InstallerProductId
    {
        readonly string _guid;
        readonly string _reshuffledGuid;

        public InstallerProductId(string guid)
        {
            _guid = guid;
            // Computed once in the constructor; the raw string is kept for the Guid property.
            _reshuffledGuid = ReshufleProductGuid(guid);
        }

        string ReshufleProductGuid(string guid)
        {
            // Strips whitespace and braces, splits the five dash groups and reorders each one; for
            // example 12345678-9ABC-DEF0-1234-56789ABCDEF0 becomes
            // 87654321CBA90FED21436587A9CBED0F, with no dashes and the input's letter case.
            string[] guidBlocks = guid.Trim().Trim(Convert.ToChar("{")).Trim(Convert.ToChar("}")).Split(Convert.ToChar("-"));
            string block1 = ShufflePart123(guidBlocks[0]);
            string block2 = ShufflePart123(guidBlocks[1]);
            string block3 = ShufflePart123(guidBlocks[2]);
            string block4 = ShufflePart4(guidBlocks[3]);
            string block5 = ShufflePart5(guidBlocks[4]);
            return block1 + block2 + block3 + block4 + block5;
        }

        string ShufflePart123(string guidPart)
        {
            string result = "";
            // Reverses the whole group, so 9ABC becomes CBA9.
            for (int i = 1; i <= guidPart.Length; i++)
            {
                result += guidPart[guidPart.Length - i];
            }
            return result;
        }

        string ShufflePart4(string guidPart)
        {
            // Swaps each pair of adjacent characters: 1234 becomes 2143.
            return $"{guidPart[1]}{guidPart[0]}{guidPart[3]}{guidPart[2]}";
        }

        string ShufflePart5(string guidPart)
        {
            // Applies the same pair swap across all twelve characters, so 56789ABCDEF0 becomes
            // 6587A9CBED0F.
            return $"{guidPart[1]}{guidPart[0]}{guidPart[3]}{guidPart[2]}{guidPart[5]}{guidPart[4]}{guidPart[7]}{guidPart[6]}{guidPart[9]}{guidPart[8]}{guidPart[11]}{guidPart[10]}";
        }

        /// <summary>
        /// Parses the original string again on each access.
        /// </summary>
        public Guid Guid => new Guid(_guid);
        public string ReshuffledGuid => _reshuffledGuid;
    }
}
