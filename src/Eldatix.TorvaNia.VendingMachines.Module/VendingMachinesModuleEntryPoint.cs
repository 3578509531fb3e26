using System;
using System.Web.Http;
using Autofac.Integration.WebApi;
using Eldatix.CD.Module.Owin;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Apex.Client;
using Eldatix.TorvaNia.VendingMachines.Controllers;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using IdentityServer3.AccessTokenValidation;
using Lantario.AskControl;
using Lista.Lec;
using Lista.LecLibrary;
using Microsoft.Win32;
using Owin;
using TorvaNia.VendingMachines.Adapters.Lista;
using TorvaNia.VendingMachines.Adapters.Lista2023;
using TorvaNia.VendingMachines.Adapters.NorteTor;

namespace Eldatix.TorvaNia.VendingMachines.Module
{
    /// <summary>
    /// Hosts the vending machine controllers on the module's "uri": the controllers and services come
    /// from the vending machine container, routes are {controller}/{action}. Callers bring a bearer token
    /// of the shop-floor identity server (the jobs read the user's customer from it); requests without one get 401.
    /// </summary>
    public sealed class VendingMachinesModuleEntryPoint : CDOwinModuleEntryPoint
    {
        protected override void OnStart()
        {
            this.AddEventSource(VendingMachinesEventSource.Log);
            this.AddEventSource(ApexClientEventSource.Log);
            UseStandInsWhereAbsent();

            base.OnStart();
        }

        /// <summary>
        /// Where lec.dll, lec-library_x86.dll or the Jet OLEDB provider cannot be had, their stand-ins
        /// play the Lista cabinet, the Lista 2023 cabinet and the NorteTor layout database, each with an
        /// operator who opens and closes what is unlocked.
        /// </summary>
        private static void UseStandInsWhereAbsent()
        {
            try { LecLibrary.Current.GetDllVersion(out _, out _); }
            catch (Exception e) when (e is DllNotFoundException || e is BadImageFormatException) { LecLibrary.StandIn = new LecController { OperatorMs = 1000 }; }
            try { var version = new LECLibraryFacade.LECVersion(); LECLibraryFacade.LECGetLibraryVersion(ref version); }
            catch (Exception e) when (e is DllNotFoundException || e is BadImageFormatException) { LECLibraryFacade.StandIn = new LecCabinet { OperatorMs = 1000 }; }
            if (Registry.ClassesRoot.OpenSubKey("Microsoft.Jet.OLEDB.4.0") == null) AccessDb.StandIn = new AskControlLayout();
        }

        protected override void ConfigureWebApi(IAppBuilder app, HttpConfiguration config)
        {
            app.UseIdentityServerBearerTokenAuthentication(new IdentityServerBearerTokenAuthenticationOptions
            {
                DelayLoadMetadata = true,
                Authority = ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/shopfloorinterfaceidentity",
                RequiredScopes = new[] { "shop_floor_interface_api" },
                NameClaimType = "name",
                RoleClaimType = "role"
            });
            var container = new VendingMachineContainerBuilder().CreateContainer(false);
            config.DependencyResolver = new AutofacWebApiDependencyResolver(container);
            config.Filters.Add(new AuthorizeAttribute());
            config.Routes.MapHttpRoute("VendingMachine", "{controller}/{action}");
        }
    }
}
