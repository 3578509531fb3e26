/*
 * Distinguishes server ports from gateway ports; members take the implicit values 0 and 1.
 */
namespace Eldatix.CD.Admin.Client.Models
{
    public enum PortType
    {
        Server,
        Gateway
    }
}
