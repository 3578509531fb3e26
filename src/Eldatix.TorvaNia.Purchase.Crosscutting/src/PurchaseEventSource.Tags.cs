namespace Eldatix.TorvaNia.Purchase.Crosscutting
{
    public partial class PurchaseEventSource
    {
        /// <summary>
        /// Tags of this source's events.
        /// </summary>
        public static class EventTags
        {
            public const System.Diagnostics.Tracing.EventTags InvalidInput = (System.Diagnostics.Tracing.EventTags)1;
            public const System.Diagnostics.Tracing.EventTags GeneralError = (System.Diagnostics.Tracing.EventTags)2;
            public const System.Diagnostics.Tracing.EventTags GeneralDataInconsistency = (System.Diagnostics.Tracing.EventTags)4;
        }

        /// <summary>
        /// Tasks of this source's events.
        /// </summary>
        public static class EventTask
        {
            public const System.Diagnostics.Tracing.EventTask Type = (System.Diagnostics.Tracing.EventTask)1;
        }
    }
}
