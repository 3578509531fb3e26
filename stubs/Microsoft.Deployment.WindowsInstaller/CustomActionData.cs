// Stand-in for WiX DTF (Microsoft.Deployment.WindowsInstaller), not the real library.
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Key/value data of a deferred custom action, in the installer's "key1=value1;key2=value2"
    /// form. A missing key throws KeyNotFoundException.
    /// </summary>
    public sealed class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData()
        {
        }

        public CustomActionData(string keyValueList)
        {
            if (string.IsNullOrEmpty(keyValueList))
            {
                return;
            }

            foreach (var pair in keyValueList.Split(';'))
            {
                var index = pair.IndexOf('=');
                if (index > 0)
                {
                    this[pair.Substring(0, index)] = pair.Substring(index + 1);
                }
            }
        }
    }
}
