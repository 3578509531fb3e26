using System;

namespace Eldatix.TorvaNia.Domain.Model
{
    public interface IModifyableType
    {
        int? Version { get; set; }

        DateTimeOffset? LastModified { get; set; }
    }
}
