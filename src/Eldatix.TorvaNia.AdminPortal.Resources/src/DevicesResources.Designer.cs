// Written for the strongly-typed resource class that the callers name and the tree lacks; its .resx ships
// beside it with the neutral strings they use.
namespace Eldatix.TorvaNia.AdminPortal.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class DevicesResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal DevicesResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eldatix.TorvaNia.AdminPortal.Resources.DevicesResources", typeof(DevicesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CASetNotExist {
            get {
                return ResourceManager.GetString("CASetNotExist", resourceCulture);
            }
        }
        
        public static string CannotDeleteDeviceOrderOpened {
            get {
                return ResourceManager.GetString("CannotDeleteDeviceOrderOpened", resourceCulture);
            }
        }
        
        public static string CannotDeleteDeviceWithExistingServiceList {
            get {
                return ResourceManager.GetString("CannotDeleteDeviceWithExistingServiceList", resourceCulture);
            }
        }
        
        public static string CannotDeleteDeviceWithExistingTransferList {
            get {
                return ResourceManager.GetString("CannotDeleteDeviceWithExistingTransferList", resourceCulture);
            }
        }
        
        public static string CannotUnlockDeviceWithActiveInventory {
            get {
                return ResourceManager.GetString("CannotUnlockDeviceWithActiveInventory", resourceCulture);
            }
        }
        
        public static string ChangingOfThePickingFlowIsNotSupportedByCurrentInstallationType {
            get {
                return ResourceManager.GetString("ChangingOfThePickingFlowIsNotSupportedByCurrentInstallationType", resourceCulture);
            }
        }
        
        public static string CloudDeviceSupportsOnlyUsernameAndPasswordLoginMethod {
            get {
                return ResourceManager.GetString("CloudDeviceSupportsOnlyUsernameAndPasswordLoginMethod", resourceCulture);
            }
        }
        
        public static string DeviceTypeCannotBeChanged {
            get {
                return ResourceManager.GetString("DeviceTypeCannotBeChanged", resourceCulture);
            }
        }
        
        public static string DeviceWithoutParentStockAssigned {
            get {
                return ResourceManager.GetString("DeviceWithoutParentStockAssigned", resourceCulture);
            }
        }
        
        public static string InvalidValueForTimeForAutoUpdate {
            get {
                return ResourceManager.GetString("InvalidValueForTimeForAutoUpdate", resourceCulture);
            }
        }
        
        public static string MaxCountOfAllDevicesLimitReached {
            get {
                return ResourceManager.GetString("MaxCountOfAllDevicesLimitReached", resourceCulture);
            }
        }
        
        public static string MaxCountOfCloudDevicesLimitReached {
            get {
                return ResourceManager.GetString("MaxCountOfCloudDevicesLimitReached", resourceCulture);
            }
        }
        
        public static string MaxCountOfDevicesLimitReached {
            get {
                return ResourceManager.GetString("MaxCountOfDevicesLimitReached", resourceCulture);
            }
        }
        
        public static string MissingLanguageOnPremise {
            get {
                return ResourceManager.GetString("MissingLanguageOnPremise", resourceCulture);
            }
        }
        
        public static string MissingTimeForAutoUpdate {
            get {
                return ResourceManager.GetString("MissingTimeForAutoUpdate", resourceCulture);
            }
        }
        
        public static string PickQuantityTypeMustBeSpecified {
            get {
                return ResourceManager.GetString("PickQuantityTypeMustBeSpecified", resourceCulture);
            }
        }
        
        public static string ShowPriceAsMustBeSpecified {
            get {
                return ResourceManager.GetString("ShowPriceAsMustBeSpecified", resourceCulture);
            }
        }
        
        public static string TooShortDeviceLogoutPeriod {
            get {
                return ResourceManager.GetString("TooShortDeviceLogoutPeriod", resourceCulture);
            }
        }
    }
}
