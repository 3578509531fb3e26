using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    public class TransferListAcl : Acl
    {
        public string TransferListId { get; set; }

        public int InternalTransferListId { get; set; }

        public virtual TransferList TransferList { get; set; }

        public override string EntityId
        {
            get
            {
                return this.TransferListId;
            }
        }
    }
}
