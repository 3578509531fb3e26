/*
 * A data-contract type with no data members and only an empty constructor.
 */
using System.Runtime.Serialization;

namespace Eldatix.AP.Common
{
    [DataContract]
    public class IncompatibleVersionException
    {
        public IncompatibleVersionException()
        {
        }
    }
}
