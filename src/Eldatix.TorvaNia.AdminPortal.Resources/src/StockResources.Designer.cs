// Written for the strongly-typed resource class that the callers name and the tree lacks; its .resx ships
// beside it with the neutral strings they use.
namespace Eldatix.TorvaNia.AdminPortal.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StockResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StockResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eldatix.TorvaNia.AdminPortal.Resources.StockResources", typeof(StockResources).Assembly);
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
        
        public static string NonExistentStorageDevice {
            get {
                return ResourceManager.GetString("NonExistentStorageDevice", resourceCulture);
            }
        }
        
        public static string InvalidFormatOfLantarioConfigurationFile {
            get {
                return ResourceManager.GetString("InvalidFormatOfLantarioConfigurationFile", resourceCulture);
            }
        }
        
        public static string AutoCribTX750 {
            get {
                return ResourceManager.GetString("AutoCribTX750", resourceCulture);
            }
        }
        
        public static string MphAvc100 {
            get {
                return ResourceManager.GetString("MphAvc100", resourceCulture);
            }
        }
        
        public static string Lista2023 {
            get {
                return ResourceManager.GetString("Lista2023", resourceCulture);
            }
        }
    }
}
