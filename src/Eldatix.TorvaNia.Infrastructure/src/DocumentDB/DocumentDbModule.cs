/*
 * Autofac module that registers DocumentDbClientFactory as the single shared
 * IDocumentDbClientFactory for the whole container.
 */
using Autofac;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public class DocumentDbModule : Module
    {
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<DocumentDbClientFactory>().As<IDocumentDbClientFactory>().SingleInstance();
        }
    } 
}
