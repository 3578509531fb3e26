/*
 * Access control entry for one service list. EntityId reports the list's string ServiceListId, not
 * InternalServiceListId, so matching entries by EntityId needs ServiceListId filled.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    public class ServiceListAcl : Acl
    {
        public string ServiceListId { get; set; }

        public int InternalServiceListId { get; set; }

        public virtual ServiceList ServiceList { get; set; }

        public override string EntityId
        {
            get
            {
                return this.ServiceListId;
            }
        }
    }
}
