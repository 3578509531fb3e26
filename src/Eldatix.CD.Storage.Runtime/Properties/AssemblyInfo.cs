using Eldatix.CD.Module.Context;
using Eldatix.CD.Storage.Runtime;

// The module runtime's ServiceLoader creates the services named by this attribute for every
// assembly listed in Services.xml.
[assembly: CDModuleService(typeof(CDStorageManager))]
