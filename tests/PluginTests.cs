/*
 * Tests the plug-in's start, failed start, disposal and logging through the Front helpers. Each
 * test checks one of three things: the requests recorded by its own InventoryStandIn on
 * Settings.Default.BaseUrl, PluginContext.Operations.Messages, or PluginContext.Log.Lines. xUnit
 * creates a new class instance for every test, so each test gets a fresh _inventory that Dispose
 * releases.
 */
using Get.Plugin.RalleLin.Properties;
using InventoryService;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Tests;

/// <summary>
/// The plug-in's start and stop inside the stand-in front.
/// </summary>
public sealed class PluginTests : IDisposable
{
    private readonly InventoryStandIn _inventory = new(Settings.Default.BaseUrl);

    public void Dispose() => _inventory.Dispose();

    [Fact]
    public void StartShowsSuccessMessage()
    {
        using var plugin = Front.Start();

        Assert.Equal(["Notification: Plugin started successfully."], PluginContext.Operations.Messages);
    }

    [Fact]
    public void StartWithEmptyBaseUrlShowsErrorAndLogsIt()
    {
        // Settings.Default is shared by every test, and an empty BaseUrl is expected to fail the
        // start with one error message and an ERROR log line.
        Settings.Default["BaseUrl"] = "";
        try
        {
            using var plugin = Front.Start();

            Assert.Equal(["Error: Got unexpected error while trying to start the plugin. Contact technical support"], PluginContext.Operations.Messages);
            Assert.Contains(PluginContext.Log.Lines, line => line.StartsWith("ERROR Got unexpected error: "));
        }
        finally
        {
            // Reload drops the in-memory change so later tests read the stored BaseUrl again.
            Settings.Default.Reload();
        }
    }

    [Fact]
    public async Task OrderClosedBeforeStartPostsNothing()
    {
        var order = Front.NewOrder(OrderStatus.Closed, Front.Line("Burger"));
        using var plugin = Front.Start(order);

        Front.Changed(order);

        // Until gets a 2-second limit, and false means no recorded request body held the order id
        // in that time.
        Assert.False(await Front.Until(() => _inventory.Requests.Any(r => r.Body.Contains(order.Id.ToString())), seconds: 2));
    }

    [Fact]
    public async Task DisposedPluginPostsNothing()
    {
        var order = Front.NewOrder(OrderStatus.Closed, Front.Line("Burger"));
        // The plug-in is disposed before the change, so the change reaches a stopped plug-in.
        Front.Start().Dispose();

        Front.Changed(order);

        Assert.False(await Front.Until(() => _inventory.Requests.Any(r => r.Body.Contains(order.Id.ToString())), seconds: 2));
    }

    [Fact]
    public void LogLineReachesFrontLogWithCallerPrefixAndArguments()
    {
        using var plugin = Front.Start();

        DependencyInjectionContainer.ResolveService<ILog>().InfoFormat("{0} before {1}", "first", "second");

        // The expected line carries the caller's full type and method name in brackets, followed
        // by the formatted arguments.
        Assert.Contains($"INFO [{typeof(PluginTests).FullName}.{nameof(LogLineReachesFrontLogWithCallerPrefixAndArguments)}] first before second",
                        PluginContext.Log.Lines);
    }
}
