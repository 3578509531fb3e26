// Written for the strongly-typed resource class that the callers name and the tree lacks; its .resx ships
// beside it with the neutral strings they use.
namespace Eldatix.TorvaNia.Stock.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ErrorReportResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ErrorReportResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eldatix.TorvaNia.Stock.Resources.ErrorReportResources", typeof(ErrorReportResources).Assembly);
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
        
        public static string AssemblyList {
            get {
                return ResourceManager.GetString("AssemblyList", resourceCulture);
            }
        }
        
        public static string CADefinitions {
            get {
                return ResourceManager.GetString("CADefinitions", resourceCulture);
            }
        }
        
        public static string ConnectedCatalogImportSettings {
            get {
                return ResourceManager.GetString("ConnectedCatalogImportSettings", resourceCulture);
            }
        }
        
        public static string ConnectedDevices {
            get {
                return ResourceManager.GetString("ConnectedDevices", resourceCulture);
            }
        }
        
        public static string ConnectedItems {
            get {
                return ResourceManager.GetString("ConnectedItems", resourceCulture);
            }
        }
        
        public static string ConnectedReports {
            get {
                return ResourceManager.GetString("ConnectedReports", resourceCulture);
            }
        }
        
        public static string ConnectedSatelliteStocks {
            get {
                return ResourceManager.GetString("ConnectedSatelliteStocks", resourceCulture);
            }
        }
        
        public static string ConnectedScheduledScripts {
            get {
                return ResourceManager.GetString("ConnectedScheduledScripts", resourceCulture);
            }
        }
        
        public static string ConnectedSerializedInstances {
            get {
                return ResourceManager.GetString("ConnectedSerializedInstances", resourceCulture);
            }
        }
        
        public static string ConnectedServiceLists {
            get {
                return ResourceManager.GetString("ConnectedServiceLists", resourceCulture);
            }
        }
        
        public static string ConnectedSetDevices {
            get {
                return ResourceManager.GetString("ConnectedSetDevices", resourceCulture);
            }
        }
        
        public static string ConnectedStocks {
            get {
                return ResourceManager.GetString("ConnectedStocks", resourceCulture);
            }
        }
        
        public static string ConnectedSystemSettings {
            get {
                return ResourceManager.GetString("ConnectedSystemSettings", resourceCulture);
            }
        }
        
        public static string ConnectedTransferLists {
            get {
                return ResourceManager.GetString("ConnectedTransferLists", resourceCulture);
            }
        }
        
        public static string CustomFieldListValueConnectedStocks {
            get {
                return ResourceManager.GetString("CustomFieldListValueConnectedStocks", resourceCulture);
            }
        }
        
        public static string DeviceAssignmentsToUnlockedDevices {
            get {
                return ResourceManager.GetString("DeviceAssignmentsToUnlockedDevices", resourceCulture);
            }
        }
        
        public static string PurchaseOrders {
            get {
                return ResourceManager.GetString("PurchaseOrders", resourceCulture);
            }
        }
        
        public static string StockLocationsWithConnectedItems {
            get {
                return ResourceManager.GetString("StockLocationsWithConnectedItems", resourceCulture);
            }
        }
        
        public static string UnableToDeleteCASetDetailerReport {
            get {
                return ResourceManager.GetString("UnableToDeleteCASetDetailerReport", resourceCulture);
            }
        }
        
        public static string UnableToDeleteCustomFieldDetailedReport {
            get {
                return ResourceManager.GetString("UnableToDeleteCustomFieldDetailedReport", resourceCulture);
            }
        }
        
        public static string UnableToDeleteStockDetailedReport {
            get {
                return ResourceManager.GetString("UnableToDeleteStockDetailedReport", resourceCulture);
            }
        }
        
        public static string UnableToDeleteCADefinitionsDetailedReport {
            get {
                return ResourceManager.GetString("UnableToDeleteCADefinitionsDetailedReport", resourceCulture);
            }
        }
        
        public static string UnableToDeleteDevicesDetailedReport {
            get {
                return ResourceManager.GetString("UnableToDeleteDevicesDetailedReport", resourceCulture);
            }
        }
        
        public static string UnableToDeleteItemsDetailedReport {
            get {
                return ResourceManager.GetString("UnableToDeleteItemsDetailedReport", resourceCulture);
            }
        }
    }
}
