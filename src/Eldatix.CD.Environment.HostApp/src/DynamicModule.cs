/*
 * Wraps a ModuleRegistration as a Module named after it, with a 60-minute timeout for every
 * status, and keeps the registration in Registration.
 */
using System;
using Eldatix.CD.Environment.Contracts;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class DynamicModule : Module
    {
        public DynamicModule(EnvironmentHost host, ModuleRegistration registration)
            : base(host, registration.Name, new ModuleTimeouts(TimeSpan.FromMinutes(60)))
        {
            if (registration == null)
                throw new ArgumentNullException("registration");

            Registration = registration;
        }
    }
}
