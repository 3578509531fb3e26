using Autofac.Builder;

namespace Eldatix.TorvaNia.Infrastructure.Autofac
{
    using global::Autofac;

    public static class RegistrationHelper
    {
        /// <summary>
        /// One instance per Web API request when the module serves requests, else one per lifetime scope.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> AddScope<TLimit, TActivatorData, TStyle>(this IRegistrationBuilder<TLimit, TActivatorData, TStyle> builder, bool isPerRequest)
        {
            return isPerRequest ? builder.InstancePerRequest() : builder.InstancePerLifetimeScope();
        }

        /// <summary>
        /// Also registers the repository as ICustomerDeletable, so a customer's data can be wiped
        /// through every such registration.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> AsCustomerDeletable<TLimit, TActivatorData, TStyle>(this IRegistrationBuilder<TLimit, TActivatorData, TStyle> builder)
        {
            return builder.As<ICustomerDeletable>();
        }
    }
}
