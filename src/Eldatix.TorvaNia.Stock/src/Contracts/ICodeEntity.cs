using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts
{
    /// <summary>
    /// Code (bar code, RFID …) attached to an entity.
    /// </summary>
    public interface ICodeEntity : IIdentifyableType
    {
        string Code { get; set; }
        CodeType CodeType { get; set; }
        string EntityId { get; set; }
        string EntityType { get; set; }
    }
}
