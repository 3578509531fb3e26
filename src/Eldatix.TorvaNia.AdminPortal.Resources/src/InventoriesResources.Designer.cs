// Written for the strongly-typed resource class that the callers name and the tree lacks; its .resx ships
// beside it with the neutral strings they use.
namespace Eldatix.TorvaNia.AdminPortal.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class InventoriesResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal InventoriesResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eldatix.TorvaNia.AdminPortal.Resources.InventoriesResources", typeof(InventoriesResources).Assembly);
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
        
        public static string OnlyLantarioCanBeConfiguredUsingConfigurationFile {
            get {
                return ResourceManager.GetString("OnlyLantarioCanBeConfiguredUsingConfigurationFile", resourceCulture);
            }
        }
    }
}
