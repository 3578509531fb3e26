// Written for the strongly-typed resource class that the callers name and the tree lacks; its .resx ships
// beside it with the neutral strings they use.
namespace Eldatix.TorvaNia.AdminPortal.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class CommonResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommonResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eldatix.TorvaNia.AdminPortal.Resources.CommonResources", typeof(CommonResources).Assembly);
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
        
        public static string NotFound {
            get {
                return ResourceManager.GetString("NotFound", resourceCulture);
            }
        }
        
        public static string HasNonUniqueName {
            get {
                return ResourceManager.GetString("HasNonUniqueName", resourceCulture);
            }
        }
        
        public static string AutoUpdateIsInvalidForCloudDevices {
            get {
                return ResourceManager.GetString("AutoUpdateIsInvalidForCloudDevices", resourceCulture);
            }
        }
        
        public static string HasAssignedEntities {
            get {
                return ResourceManager.GetString("HasAssignedEntities", resourceCulture);
            }
        }
    }
}
