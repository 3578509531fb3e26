namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal interface ICabinetReport
    {
        short CabinetId { get; }
    }

    internal interface IAddressReport
    {
        short Address { get; }
    }
}
