using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model
{
    public interface IExtraFieldsType
    {
        IDictionary<string, object> ExtraFields { get; set; }
    }
}
