using System.Text.Json;
using InventoryService;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

// The plug-in, the DI container, the settings and PluginContext are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Get.Plugin.RalleLin.Tests;

/// <summary>
/// The front's part in the tests: a fresh PluginContext, the plug-in created as the front creates
/// it, notifications, orders, and waits for what reaches the inventory stand-in.
/// </summary>
internal static class Front
{
    public static RalleLinPlugin Start(params IOrder[] heldOrders)
    {
        PluginContext.Operations = new FrontOperations();
        PluginContext.Notifications = new FrontNotifications();
        PluginContext.Log = new FrontLog();
        PluginContext.Operations.Orders.AddRange(heldOrders);
        return new RalleLinPlugin();
    }

    public static void Changed(IOrder order) =>
        PluginContext.Notifications.OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));

    public static void Storned(IOrder order) => PluginContext.Notifications.OrderStorned.OnNext((order, Guid.NewGuid(), null));

    public static Order NewOrder(OrderStatus status, params IOrderRootItem[] items) =>
        new() { Id = Guid.NewGuid(), Number = 7, Status = status, OpenTime = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc), Items = items };

    public static OrderProductItem Line(string name, decimal price = 120, decimal amount = 1, RemovalWriteoffTypes? removal = null) => new()
    {
        Id = Guid.NewGuid(),
        Product = new Product { Number = $"P-{name}", Name = name },
        Amount = amount,
        Price = price,
        ResultSum = price * amount,
        TaxPercent = 20,
        Deleted = removal != null,
        DeletionMethod = removal == null ? null : new DeletionMethod { RemovalType = new RemovalType { WriteoffType = removal.Value } }
    };

    public static OrderModifierItem Modifier(string name, decimal price = 12, decimal amount = 1) => new()
    {
        Id = Guid.NewGuid(), Product = new Product { Number = $"M-{name}", Name = name }, Amount = amount, Price = price, ResultSum = price * amount, TaxPercent = 20
    };

    /// <summary>
    /// The sales requests that the inventory stand-in received with this id.
    /// </summary>
    public static JsonElement[] Sales(InventoryStandIn inventory, string id) =>
        [.. inventory.Requests.Where(r => r.Path == "webhooks/sales-orders")
                     .Select(r => JsonDocument.Parse(r.Body).RootElement)
                     .Where(sale => sale.GetProperty("id").GetString() == id)];

    public static ReceivedRequest[] Posts(InventoryStandIn inventory, string path) => [.. inventory.Requests.Where(r => r.Path == path)];

    public static async Task<bool> Until(Func<bool> condition, double seconds)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition() && DateTime.UtcNow < deadline)
            await Task.Delay(100);
        return condition();
    }
}
