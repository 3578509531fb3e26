/*
 * Adapts Entity Framework's DbContextConfiguration to the IDbContextConfiguration interface by
 * wrapping it in a private class whose six boolean properties read and write straight through to
 * the wrapped configuration. Code that holds the interface therefore changes the live settings of
 * the owning context, not a copy of them.
 */
using System.Data.Entity.Infrastructure;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class DbContextConfigurationExtensions
    {
        public static IDbContextConfiguration ToInterface(this DbContextConfiguration configuration)
        {
            // Each call builds a new wrapper, but all wrappers of one configuration share it, so a
            // value set through any of them is seen by the others and by the context.
            return new DbContextConfigurationWrapper(configuration);
        }

        private class DbContextConfigurationWrapper : IDbContextConfiguration
        {
            /// <summary>
            /// Holds no state of its own; every property below forwards to this object.
            /// </summary>
            private readonly DbContextConfiguration _configuration;

            public DbContextConfigurationWrapper(DbContextConfiguration configuration)
            {
                _configuration = configuration;
            }

            public bool AutoDetectChangesEnabled
            {
                get => _configuration.AutoDetectChangesEnabled;
                set => _configuration.AutoDetectChangesEnabled = value;
            }
            public bool ValidateOnSaveEnabled
            {
                get => _configuration.ValidateOnSaveEnabled;
                set => _configuration.ValidateOnSaveEnabled = value;
            }
            public bool ProxyCreationEnabled
            {
                get => _configuration.ProxyCreationEnabled;
                set => _configuration.ProxyCreationEnabled = value;
            }
            public bool LazyLoadingEnabled
            {
                get => _configuration.LazyLoadingEnabled;
                set => _configuration.LazyLoadingEnabled = value;
            }
            public bool EnsureTransactionsForFunctionsAndCommands
            {
                get => _configuration.EnsureTransactionsForFunctionsAndCommands;
                set => _configuration.EnsureTransactionsForFunctionsAndCommands = value;
            }
            public bool UseDatabaseNullSemantics
            {
                get => _configuration.UseDatabaseNullSemantics;
                set => _configuration.UseDatabaseNullSemantics = value;
            }
        }
    }
}
