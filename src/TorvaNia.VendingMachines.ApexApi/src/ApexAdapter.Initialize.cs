namespace TorvaNia.VendingMachines.ApexApi
{
    using Eldatix.TorvaNia.VendingMachines;

    public abstract partial class ApexAdapter
    {
        /// <summary>
        /// Keeps the device serial number for the API lookups, then resolves the Apex rule and
        /// allocation code with the credentials carried in the claims.
        /// </summary>
        protected override bool OnInitialize(InitializeSettings settings)
        {
            this.SerialNo = settings.SerialNo;
            base.OnInitialize(settings);
            return this.InitializeApexApi(settings.CustomerId, settings.Claims);
        }

        /// <summary>
        /// An adapter whose Apex lookups failed stays uninitialized, so the next Initialize tries
        /// them again.
        /// </summary>
        public override bool IsInitialized(InitializeSettings s) => base.IsInitialized(s) && this.Api != null && this.Api.IsInitialized;
    }
}
