/*
 * Plugin entry point: builds the service container, then starts the order notifier and reports
 * success or failure in the front's message area.
 */
using System;
using System.Reactive.Disposables;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;

namespace Get.Plugin.RalleLin;

[PluginLicenseModuleId(21090401)]
internal sealed class RalleLinPlugin : IFrontPlugin, IDisposable
{
    private readonly CompositeDisposable _subscriptions;

    public RalleLinPlugin()
    {
        try
        {
            DependencyInjectionContainer.Initialize();
            
            _subscriptions =
            [
                new OrderChangeNotifier()
            ];
            
            PluginContext.Operations.AddNotificationMessage("Plugin started successfully.", "RalleLinPlugin");
        }
        catch (Exception e)
        {
            // After a failure here _subscriptions stays null, so Dispose does nothing, and the
            // error is both shown and written to the host log.
            PluginContext.Operations.AddErrorMessage("Got unexpected error while trying to start the plugin. Contact technical support", "RalleLinPlugin");
            PluginContext.Log.Error("Got unexpected error", e);
        }
    }

    public void Dispose() => _subscriptions?.Dispose();
}
