/*
 * Keeps an OWIN web app running for the module's lifetime. On start it registers the event source,
 * starts the app at the required "uri" setting and logs it; on stop it disposes the app. Startup
 * runs Configure, then builds a Web API configuration whose tracing goes to the event source. Web
 * API is mounted only if a subclass overrides ConfigureWebApi.
 */
namespace Eldatix.CD.Module.Owin;

using Microsoft.Owin.Hosting;
using global::Owin;
using System;
using System.Web.Http;
using System.Web.Http.Tracing;

public abstract class CDOwinModuleEntryPoint : CDModuleEntryPoint
{
    /// <summary>
    /// Set in OnStart and disposed in OnStop; it stays null until start, so a stop without a start
    /// only logs.
    /// </summary>
    private IDisposable? _webApp;

    protected override void OnStart()
    {
        this.AddEventSource(CDOwinModuleEventSource.Log);

        var url = this.Context.RequiredSettings["uri"];
        // WebApp.Start calls ConfigureInternal with the app builder during startup, and the
        // returned handle keeps the server listening until it is disposed.
        this._webApp = WebApp.Start(url, this.ConfigureInternal);
        Log.WebAppStarted(url);

        base.OnStart();
    }

    protected override void OnStop()
    {
        this._webApp?.Dispose();

        Log.WebAppStopped();

        base.OnStop();
    }

    protected virtual void Configure(IAppBuilder? app)
    {
    }

    protected virtual void ConfigureWebApi(IAppBuilder? app, HttpConfiguration? configuration)
    {
        _ = app ?? throw new ArgumentNullException(nameof(app));
        _ = configuration ?? throw new ArgumentNullException(nameof(configuration));

        throw new NotImplementedException();
    }

    private void ConfigureInternal(IAppBuilder app)
    {
        this.Configure(app);

        try
        {
            var config = new HttpConfiguration();
            // Replacing the trace writer sends every Web API trace record through
            // WebApiTraceWriter to the event source.
            config.Services.Replace(typeof(ITraceWriter), new WebApiTraceWriter());

            // The base ConfigureWebApi throws NotImplementedException, which the catch swallows,
            // so UseWebApi is skipped and startup goes on without Web API.
            this.ConfigureWebApi(app, config);

            app.UseWebApi(config);
        }
        catch (NotImplementedException)
        {
            // IGNORE
        }
    }

    private static CDOwinModuleEventSource Log => CDOwinModuleEventSource.Log;
}
